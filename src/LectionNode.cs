/*
 * A tree node for one lection, built from a ussf file path. The constructor cleans up the display
 * name, takes the lection directory and file names from the path, and extracts a number from 1 to
 * 9999 from the directory name. The node expects to sit two levels below a type node, whose Tag
 * holds the source root and whose Text is the lection type, and directly under a group node whose
 * Text is the group header; the path properties combine these. PreBuild1 then checks the
 * directory, the file and its minimum length on disk, records each result, and greys and unchecks
 * the node if any check fails.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;


namespace LectionEncoder2
{
	//==========================================================================
	// Элемент панели лекций
	//==========================================================================
	//
	public sealed class LectionNode : TreeNode
	{
		//======================================================================
		// Private
		//======================================================================
		//
		private String lectionDirectoryName = String.Empty;
		private String lectionUssfFileName = String.Empty;
		private int lectionNumber = 0;
		//
		private Boolean lectionTestDirectoryExists = false;
		//
		private Boolean lectionDirectoryExists = false;
		/// <summary>
		/// Set by PreBuild1, one flag per check, in order; LectionPreBuild1Ok needs all three, so a
		/// failure leaves the later flags false.
		/// </summary>
		private Boolean LectionUssfFileExists = false;
		private Int64 fileLength = 0;
		private Boolean LectionUssfFileLengthTest = false;
		//======================================================================
		// Public
		//======================================================================
		//
		public int LectionNumber
		{
			get
			{
				return this.lectionNumber;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public String LectionTypeDirectorySource
		{
			get
			{
				// Parent.Parent is the type node, so this throws if the node is not yet nested two
				// levels deep, and the type node's Tag must hold a string path.
				return (String) this.Parent.Parent.Tag;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public String LectionDirectoryName
		{
			get
			{
				return this.lectionDirectoryName;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public String LectionDirectorySource
		{
			get
			{
				// Example: a type Tag of "src" and a directory of "L0012" give "src\L0012", to
				// which LectionUssfFilePathSource then adds the ussf file name.
				return Path.Combine(
					this.LectionTypeDirectorySource,
					this.lectionDirectoryName);
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public String LectionUssfFilePathSource
		{
			get
			{
				return Path.Combine(
					this.LectionDirectorySource,
					this.lectionUssfFileName);
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public String LectionType
		{
			get
			{
				return this.Parent.Parent.Text;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public Boolean LectionTestDirectoryExists
		{
			get
			{
				return this.lectionTestDirectoryExists;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public String LectionTestDirectorySource
		{
			get
			{
				// The test directory is combined with the type directory only, so every lection of
				// the type shares it; whether it exists comes from the constructor argument, not
				// from this path.
				return Path.Combine(
					this.LectionTypeDirectorySource, "test");
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public String GroupHeader
		{
			get
			{
				return this.Parent.Text;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public Boolean LectionDirectoryExists
		{
			get
			{
				return this.lectionDirectoryExists;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public Int64 FileLength
		{
			get
			{
				return this.fileLength;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public Boolean LectionPreBuild1Ok
		{
			get
			{
				return
					this.lectionDirectoryExists
					&& this.LectionUssfFileExists
					&& this.LectionUssfFileLengthTest;
			}
		}
		//======================================================================
		// Constructor
		//======================================================================
		//
		public LectionNode(
			String LectionName,
			String UssfFilePath,
			Boolean LectionTestDirectoryExists)
		{
			this.lectionTestDirectoryExists = LectionTestDirectoryExists;
			this.ForeColor = Color.DarkBlue;
			// Отладка
			LectionName = LectionName.Replace(". (", " (");
			LectionName = LectionName.Replace("( ", "(");
			LectionName = LectionName.Replace("( ", "(");
			// Strips a marker after an opening parenthesis, in Cyrillic and Latin spellings, doing
			// the forms with a trailing dot first so the dot goes too. Example: "Intro (SL. 0042)"
			// becomes "Intro ( 0042)", then "Intro (0042)"; the four-digit rule below removes
			// "(0042)" and Trim leaves "Intro".
			LectionName = LectionName.Replace("(СЛ.", "(");
			LectionName = LectionName.Replace("(SL.", "(");
			LectionName = LectionName.Replace("(ТД.", "(");
			LectionName = LectionName.Replace("(TD.", "(");
			LectionName = LectionName.Replace("(СТ.", "(");
			LectionName = LectionName.Replace("(ST.", "(");
			LectionName = LectionName.Replace("(СЛ", "(");
			LectionName = LectionName.Replace("(SL", "(");
			LectionName = LectionName.Replace("(ТД", "(");
			LectionName = LectionName.Replace("(TD", "(");
			LectionName = LectionName.Replace("(СТ", "(");
			LectionName = LectionName.Replace("(ST", "(");
			LectionName = LectionName.Replace("( ", "(");
			LectionName = LectionName.Replace("( ", "(");
			// Parenthesised groups of exactly five, four or three digits are removed; groups of
			// two or six digits stay.
			LectionName = this.RegexReplace(LectionName, @"\([0-9][0-9][0-9][0-9][0-9]\)");
			LectionName = this.RegexReplace(LectionName, @"\([0-9][0-9][0-9][0-9]\)");
			LectionName = this.RegexReplace(LectionName, @"\([0-9][0-9][0-9]\)");
			// Collapsing ". " to "." and then expanding every "." to ". " leaves each dot followed
			// by one space: "A.B. C" becomes "A.B.C" and then "A. B. C", and a trailing space is
			// removed by Trim.
			LectionName = LectionName.Replace(". ", ".");
			LectionName = LectionName.Replace(".", ". ");
			LectionName = LectionName.Trim();
			// Описание
			this.Text = LectionName;
			// The ussf file path, e.g. ".../L0012/x.ussf", gives directory "L0012" and file
			// "x.ussf".
			this.lectionDirectoryName = Path.GetFileName(
				Path.GetDirectoryName(UssfFilePath));
			this.lectionUssfFileName = Path.GetFileName(
				UssfFilePath);
			// Выранимая цифровая часть
			String valueFilter = String.Empty;
			// Every digit character of the directory name is kept, wherever it stands: "L0012"
			// gives "0012", parsed as 12, and "A1B2" gives 12.
			foreach (char c in this.lectionDirectoryName)
			{
				if (Char.IsNumber(c))
				{
					valueFilter += c.ToString();
				}
			}
			// A directory name without digits cannot yield a number, so the node is not built.
			if (valueFilter.Length == 0)
			{
				throw new EncoderException(
					"Номер лекции не опознан: \"{0}\".",
					UssfFilePath);
			}
			// A digit string beyond the Int32 range makes Parse throw OverflowException instead of
			// EncoderException.
			this.lectionNumber = Int32.Parse(valueFilter);
			// Only 1 to 9999 are accepted, so "L0000" and "L12345" are rejected.
			if (this.lectionNumber <= 0
				| this.lectionNumber > 9999)
			{
				throw new EncoderException(
					"Номер лекции находится вне диапазона: \"{0}\".",
					UssfFilePath);
			}
		}
		//======================================================================
		// RegexReplace(String)
		//======================================================================
		//
		private String RegexReplace(String Value, String Pattern)
		{
			// Only the first match is looked up, but Replace then removes every occurrence of that
			// exact text, and a different string matching the same pattern stays. Example with the
			// three-digit pattern: "(123) a (456)" becomes " a (456)".
			Match match = Regex.Match(Value, Pattern);
			if (match.Success == true)
			{
				Value = Value.Replace(match.Value, String.Empty);
			}
			return Value;
		}
		//======================================================================
		// PreBuild1()
		//======================================================================
		//
		public void PreBuild1()
		{
			try
			{
				FileInfo fileInfo = new FileInfo(this.LectionUssfFilePathSource);
				// Each check assigns its flag before testing it, so after a failure the flags show
				// which step stopped the scan.
				if ((this.lectionDirectoryExists = fileInfo.Directory.Exists)
					!= true)
				{
					throw new EncoderException(
						"Каталог лекции не найден: \"{0}\".",
						fileInfo.Directory);
				}
				if ((this.LectionUssfFileExists = fileInfo.Exists)
					!= true)
				{
					throw new EncoderException(
						"ussf-файл лекции не найден: \"{0}\".",
						fileInfo.FullName);
				}
				// The length is stored in fileLength before the comparison, so FileLength is set
				// whenever the file exists, even when it is too short.
				if ((this.LectionUssfFileLengthTest = (this.fileLength = fileInfo.Length)
					>= Root.ApplicationSettings.UssfSettings.LengthMin) != true)
				{
					throw new EncoderException(
						"ussf-файл лекции меньше {0} байт: \"{1}\".",
						Root.ApplicationSettings.UssfSettings.LengthMin,
						fileInfo.FullName);
				}
			}
			catch
			{
				// Every exception from the block ends here, including the EncoderExceptions thrown
				// above: the node turns gray and is unchecked, and nothing is rethrown, so callers
				// learn the outcome from LectionPreBuild1Ok and from how the node looks.
				this.ForeColor = Color.Gray;
				this.Checked = false;
			}
		}
	}
}
