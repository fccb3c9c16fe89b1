/*
 * Represents one lection as a coloured ListView row and drives its conversion from the source ussf
 * listing into a destination directory and a 7z archive. PreBuild2 parses and checks the ussf
 * file, builds the WmaItem and JpgItem objects, repairs isolated bad slide times and sums the
 * source size. Build then runs LoadImages, the WMA encode, SaveFiles and CompressFiles in that
 * order, and Final cleans up and shows the compression ratio. LoadImages fills the time list, the
 * paired hash lists, the thumbnail and the unit number, and SaveFiles writes them out. Worker
 * threads report progress through Invoke onto the list view and through a locked message list.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace LectionEncoder2
{
	public sealed class LectionItem : ListViewItem
	{
		/// <summary>
		/// Guarded by locking the list itself, because AppendMessage and Messages may run on
		/// different threads.
		/// </summary>
		private ArrayList messages = new ArrayList();
		/// <summary>
		/// Each constructed item gets a fresh GUID; SaveFiles writes it twice into the sl2 file.
		/// </summary>
		private Guid lectionGuid = Guid.NewGuid();
		private WmaItem wmaFile;
		private JpgItem[] jpgFiles;
		/// <summary>
		/// TimeItem entries (image index, seconds) in ussf order. LoadImages fills it and SaveFiles
		/// writes one ussf line per entry; it is nulled after an error or Final.
		/// </summary>
		private ArrayList timeList = new ArrayList();
		private JpgItem jpgThumbnail;
		/// <summary>
		/// Parallel to md5HashListDestination: entry i of both lists belongs to the same unique
		/// non-empty image. SaveFiles writes them as pairs.
		/// </summary>
		ArrayList md5HashListSource = new ArrayList();
		ArrayList md5HashListDestination = new ArrayList();
		private TimeSpan jpgEncodingTime = new TimeSpan(0);
		private UspfItem uspfItem;
		private long lectionLength;
		private long lectionLength7z;
		private bool lectionPreBuild2Ok;
		/// <summary>
		/// Thirteen characters, in the same shape LoadImages produces from OCR. SaveFiles parses
		/// the value into the sl2 header only when its length is 13.
		/// </summary>
		private string unitNumber = "0000.00.00;00";
		private int jpgEncodingCount;
		private bool buildFinalize;
		/// <summary>
		/// Counter shown in column 3. PreBuild2, LoadImages, SaveFiles and CompressFiles each raise
		/// it once on success.
		/// </summary>
		private int status;
		public delegate void ProcessHandler();

		#region Конструкторы.
		/// <summary>
		/// Leaves Tag unset, so the properties that read through LectionNode have no node to work
		/// with.
		/// </summary>
		public LectionItem()
		{
			lectionGuid = Guid.Empty;
		}

		/// <summary>
		/// Columns: 0 type plus a four-digit number (type "sl", number 7 gives "sl0007"), 1 a ratio
		/// placeholder that FinalCrossThread replaces, 2 group header, 3 status counter, 4 lection
		/// name. The node is kept in Tag.
		/// </summary>
		public LectionItem(LectionNode lectionNode) :
			base(new string[] 
			{
				string.Format("{0}{1:0000}", lectionNode.LectionType, lectionNode.LectionNumber),
				"100%(1,000)",
				lectionNode.GroupHeader,
				"0",
				lectionNode.Text
			})
		{
			// Must be false, or the ListView ignores the per-column colours set below.
			this.UseItemStyleForSubItems = false;
			this.SubItems[0].BackColor = Color.MistyRose;
			this.SubItems[0].ForeColor = Color.DarkRed;
			this.SubItems[1].BackColor = Color.LightGoldenrodYellow;
			this.SubItems[1].ForeColor = Color.DarkGoldenrod;
			this.SubItems[2].BackColor = Color.Honeydew;
			this.SubItems[2].ForeColor = Color.DarkGreen;
			this.SubItems[3].BackColor = Color.LightGoldenrodYellow;
			this.SubItems[3].ForeColor = Color.DarkGoldenrod;
			this.SubItems[4].BackColor = Color.AliceBlue;
			this.SubItems[4].ForeColor = Color.DarkBlue;
			this.Checked = lectionNode.Checked;
			this.Tag = lectionNode;
		}
		#endregion

		#region Представление.
		public LectionNode LectionNode
		{
			get
			{
				return (LectionNode)this.Tag;
			}
		}

		public MessageItem[] Messages
		{
			get
			{
				// Copies under the lock, so callers get a snapshot they can enumerate while other
				// threads keep appending.
				lock (this.messages) return (MessageItem[])this.messages.ToArray(typeof(MessageItem));
			}
		}

		public Guid LectionGuid
		{
			get
			{
				return this.lectionGuid;
			}
		}

		public int LectionNumber
		{
			get
			{
				return this.LectionNode.LectionNumber;
			}
		}

		public string LectionDirectorySource
		{
			get
			{
				return this.LectionNode.LectionDirectorySource;
			}
		}

		public string LectionDirectoryName
		{
			get
			{
				return this.LectionNode.LectionDirectoryName;
			}
		}

		public string LectionTypeDirectorySource
		{
			get
			{
				return this.LectionNode.LectionTypeDirectorySource;
			}
		}

		public bool LectionTestDirectoryExists
		{
			get
			{
				return this.LectionNode.LectionTestDirectoryExists;
			}
		}

		public string LectionTestDirectorySource
		{
			get
			{
				return this.LectionNode.LectionTestDirectorySource;
			}
		}

		public string LectionUssfFilePathSource
		{
			get
			{
				return this.LectionNode.LectionUssfFilePathSource;
			}
		}

		public string LectionType
		{
			get
			{
				return this.LectionNode.LectionType;
			}
		}

		public string GroupHeader
		{
			get
			{
				return this.LectionNode.GroupHeader;
			}
		}

		public string LectionName
		{
			get
			{
				return this.LectionNode.Text;
			}
		}

		public string TitleAlternative
		{
			get
			{
				// Collapses doubled dots and spaces. For example, header "Part 1." and name
				// "Intro" give "Part 1.. Intro.", which becomes "Part 1. Intro.".
				string res = string.Format("{0}. {1}.", this.GroupHeader, this.LectionName);
				while (res.IndexOf("..") > -1) res = res.Replace("..", ".");
				while (res.IndexOf("  ") > -1) res = res.Replace("  ", " ");
				return res;
			}
		}
		#endregion

		#region Создание набора файлов: WmaItem, JpgItem[], Ussf.
		public WmaItem WmaFile
		{
			get
			{
				return this.wmaFile;
			}
		}

		public JpgItem[] JpgFiles
		{
			get
			{
				return this.jpgFiles;
			}
		}

		public ArrayList Times
		{
			get
			{
				// Returns the live list, not a copy.
				return this.timeList;
			}
		}

		public JpgItem JpgThumbnail
		{
			get
			{
				return this.jpgThumbnail;
			}
		}
		#endregion

		#region Время и размер.
		private TimeSpan JpgEncodingTime
		{
			get
			{
				return this.jpgEncodingTime;
			}
		}

		public UspfItem UspfItem
		{
			get
			{
				return this.uspfItem;
			}
		}

		public long LectionLength
		{
			get
			{
				return this.lectionLength;
			}
		}

		public long LectionLength7z
		{
			get
			{
				return this.lectionLength7z;
			}
		}

		public bool LectionPreBuild2Ok
		{
			get
			{
				return this.lectionPreBuild2Ok;
			}
		}
		#endregion

		#region Discover Unity.
		public string UnitNumber
		{
			get
			{
				return this.unitNumber;
			}
		}

		public int JpgEncodingCount
		{
			get
			{
				return this.jpgEncodingCount;
			}
		}
		#endregion

		#region Директория файлов.
		public string LectionDirectoryNameDestination
		{
			get
			{
				// Same text as column 0 of the row, so row and destination folder names match.
				return string.Format("{0}{1:0000}", this.LectionType, this.LectionNumber);
			}
		}

		public string LectionDirectoryPathDestination
		{
			get
			{
				return Path.Combine(Root.ApplicationSettings.DirectoryDestination, this.LectionDirectoryNameDestination);
			}
		}

		#region Новый ussf-файл.
		public string LectionUssfFileNameNew
		{
			get
			{
				return string.Format("{0}{1:0000}.ussf", this.LectionType, this.LectionNumber);
			}
		}

		public string LectionUssfFilePathNew
		{
			get
			{
				return Path.Combine(this.LectionDirectoryPathDestination, this.LectionUssfFileNameNew);
			}
		}
		#endregion

		#region Двоичный файл ussr.
		public string FileNameSL2
		{
			get
			{
				return string.Format("{0}{1:0000}.sl2", this.LectionType, this.LectionNumber);
			}
		}

		public string FilePathSL2
		{
			get
			{
				return Path.Combine(this.LectionDirectoryPathDestination, this.FileNameSL2);
			}
		}
		#endregion

		#region Архив 7z.
		public string FileName7z
		{
			get
			{
				return string.Format("{0}{1:0000}.7z", this.LectionType, this.LectionNumber);
			}
		}

		public string FilePath7z
		{
			get
			{
				// Lives in Directory7z rather than the destination folder, so Final can delete the
				// destination folder and keep the archive.
				return Path.Combine(Root.ApplicationSettings.Directory7z, this.FileName7z);
			}
		}
		#endregion

		public bool BuildFinalize
		{
			get
			{
				return this.buildFinalize;
			}
		}
		#endregion

		#region Ход перекодирования.
		public void StatusIncrement()
		{
			// Invoke is synchronous and needs the item to belong to a ListView. The counter
			// changes only on the UI thread.
			this.ListView.Invoke(new ProcessHandler(this.StatusIncrementCrossThread));
		}

		public void StatusIncrementCrossThread()
		{
			this.SubItems[3].Text = (++this.status).ToString();
		}

		public void SetStatusError()
		{
			this.ListView.Invoke(new ProcessHandler(this.SetStatusErrorCrossThread));
		}

		/// <summary>
		/// Marks column 3 and the tree node red, unchecks the row, drops all build data and forces
		/// a collection so the images and lists can be reclaimed.
		/// </summary>
		private void SetStatusErrorCrossThread()
		{
			this.SubItems[3].BackColor = Color.MistyRose;
			this.SubItems[3].ForeColor = Color.DarkRed;
			this.LectionNode.ForeColor = Color.Red;
			this.Checked = false;
			this.wmaFile = null;
			this.jpgFiles = null;
			this.jpgThumbnail = null;
			this.uspfItem = null;
			this.unitNumber = null;
			this.timeList = null;
			this.md5HashListSource = null;
			this.md5HashListDestination = null;
			GC.Collect();
		}
		#endregion

		#region Сообщения лекции.
		public void AppendMessage(string Message)
		{
			lock (this.messages) this.messages.Add(new MessageItem(Message));
		}

		public void AppendMessage(string MessageFormat, object arg0)
		{
			lock (this.messages) this.messages.Add(new MessageItem(MessageFormat, arg0));
		}

		public void AppendMessage(string MessageFormat, object arg0, object arg1)
		{
			lock (this.messages) this.messages.Add(new MessageItem(MessageFormat, arg0, arg1));
		}

		public void AppendMessage(MessageType MessageType, string Message)
		{
			lock (this.messages) this.messages.Add(new MessageItem(MessageType, Message));
		}

		public void AppendMessage(MessageType MessageType, string MessageFormat, object arg0)
		{
			lock (this.messages) this.messages.Add(new MessageItem(MessageType, MessageFormat, arg0));
		}

		public void AppendMessage(MessageType MessageType, string MessageFormat, object arg0, object arg1)
		{
			lock (this.messages) this.messages.Add(new MessageItem(MessageType, MessageFormat, arg0, arg1));
		}

		public void AppendMessage(MessageType MessageType, string MessageFormat, object arg0, object arg1, object arg2)
		{
			lock (this.messages) this.messages.Add(new MessageItem(MessageType, MessageFormat, arg0, arg1, arg2));
		}
		#endregion

		#region Перекодирование.
		/// <summary>
		/// When EncodingErrorFlag is false the file is read with EncodingTry, and an
		/// EncodingException is logged as a warning and rethrown to the caller. When it is true,
		/// EncodingCatch is used and the same exception ends the item with an error. Any other
		/// exception always ends it with an error. lectionPreBuild2Ok is set only when every check
		/// passes.
		/// </summary>
		public void PreBuild2(bool EncodingErrorFlag)
		{
			string[] ussfLines = new string[0];
			ArrayList jpgFileList = null;
			StringCollection jpgFileNameList = new StringCollection();
			long jpgFileLength = 0;
			int jpgNotExistsCount = 0;
			try
			{
				// Unless BuildExists is set, an existing archive makes the item count as done. It
				// is unchecked and its data dropped, and lectionPreBuild2Ok stays false.
				if (!Root.ApplicationSettings.AllSettings.BuildExists && File.Exists(this.FilePath7z))
				{
					this.AppendMessage(MessageType.Ok, "Лекция уже перекодирована: \"{0}\".", this.FileName7z);
					this.Checked = false;
					this.wmaFile = null;
					this.jpgFiles = null;
					this.jpgThumbnail = null;
					this.uspfItem = null;
					this.unitNumber = null;
					this.timeList = null;
					this.md5HashListSource = null;
					this.md5HashListDestination = null;
					return;
				}

				#region Имеется ussf-файл: ussfLines - все, fileNameList - указанные jpg-файлы, fileNameCollection - уникальные.
				jpgFileList = new ArrayList();
				ussfLines = File.ReadAllLines(this.LectionUssfFilePathSource, EncodingErrorFlag ? Root.ApplicationSettings.UssfSettings.EncodingCatch : Root.ApplicationSettings.UssfSettings.EncodingTry);
				// Checked before ussfLines[0] is read. The same CountMin is compared again later
				// against the number of slide entries.
				if (ussfLines.Length < Root.ApplicationSettings.JpgSettings.CountMin) 
				{
					throw new EncoderException(
						"Файл содержит малое количество строк ({0}): \"{1}\".", 
						ussfLines.Length,
						this.LectionUssfFilePathSource);
				}
				// The first line names the WMA file. NUL bytes and the '|' separator are rejected
				// there.
				if (ussfLines[0].IndexOf("\0") > -1)
				{
					throw new EncoderException(
						"Файл содержит недопустимые байты 0x00: \"{0}\".",
						this.LectionUssfFilePathSource);
				}
				if (ussfLines[0].IndexOf("|") > -1)
				{
					throw new EncoderException(
						"Строка содержит недопустимые символы: \"{0}\".",
						ussfLines[0]);
				}
				#region wmaFile.
				string wmaFileName = ussfLines[0];
				// A '?' is treated as an encoding problem. It raises EncodingException, the only
				// exception type that takes the retry path in the handler below.
				if (wmaFileName.IndexOf("?") > -1) throw new EncodingException("Неверная кодировка в ussf файле: \"{0}\".", ussfLines[0]);
				// Keeps only the file name, lowercased and trimmed. For example,
				// "C:\Audio\Lec1.WMA " becomes "lec1.wma".
				wmaFileName = Path.GetFileName(wmaFileName);
				wmaFileName = wmaFileName.ToLower();
				wmaFileName = wmaFileName.Trim();
				if (wmaFileName == string.Empty) throw new EncoderException("Неверный формат строки в ussf-файле: \"{0}\".", ussfLines[0]);
				WmaItem wmaFile = new WmaItem(this, wmaFileName);
				wmaFile.PreBuild2();
				this.wmaFile = wmaFile;
				#endregion
				#region Все jpgFiles.
				// The previous entry's seconds go to each JpgItem, with -1 for the first one.
				int prevTimeSeconds = -1;
				for (int lineIndex = 1; lineIndex < ussfLines.Length; lineIndex++)
				{
					if (ussfLines[lineIndex].IndexOf("\0") > -1)
					{
						throw new EncoderException(
							"ussf-файл содержит недопустимые байты 0x00: \"{0}\".",
							this.LectionUssfFilePathSource);
					}
					ussfLines[lineIndex] = ussfLines[lineIndex].Trim();
					// Blank lines and lines holding only "*" or "@" are skipped, not treated as
					// format errors.
					if (ussfLines[lineIndex] == string.Empty) continue;
					if (ussfLines[lineIndex] == "*") continue;
					if (ussfLines[lineIndex] == "@") continue;
					while (ussfLines[lineIndex].IndexOf("||") > -1) ussfLines[lineIndex] = ussfLines[lineIndex].Replace("||", "|");
					string[] splitLine = ussfLines[lineIndex].Split('|');
					if (splitLine.Length != 2) throw new EncoderException("Неверный формат строки в ussf-файле: \"{0}\".", ussfLines[lineIndex]);
					string name = splitLine[0];
					if (name.IndexOf("?") > -1) throw new EncodingException("Неверная кодировка в ussf-файле: \"{0}\".", ussfLines[lineIndex]);
					name = Path.GetFileName(name);
					name = name.ToLower();
					name = name.Trim();
					if (name == string.Empty) throw new EncoderException("Неверный формат строки в ussf-файле: \"{0}\".", ussfLines[lineIndex]);
					string timeString = splitLine[1];
					JpgItem jpgFile = new JpgItem(this, name, prevTimeSeconds, timeString);
					prevTimeSeconds = jpgFile.TimeSeconds;
					jpgFile.PreBuild2();
					jpgFileList.Add(jpgFile);
					// A repeated name refers to the same file, so its size and missing status are
					// counted only once.
					if (!jpgFileNameList.Contains(jpgFile.JpgFileName))
					{
						jpgFileNameList.Add(jpgFile.JpgFileName);
						if (jpgFile.FileLengthTest) jpgFileLength += jpgFile.FileLength;
						if (!jpgFile.PreBuild2Ok) jpgNotExistsCount++;
					}
				}
				// The minimum counts every entry, repeats included. The missing limit counts
				// distinct names.
				if (jpgFileList.Count < Root.ApplicationSettings.JpgSettings.CountMin) throw new EncoderException("ussf-файл содержит менее {0} имен jpg-файлов: \"{1}\".", Root.ApplicationSettings.JpgSettings.CountMin, this.LectionUssfFilePathSource);
				if (jpgNotExistsCount > Root.ApplicationSettings.JpgSettings.NotExistsMax) throw new EncoderException("Нет {0} jpg-файлов. Допуск не более {1} jpg-файлов.", jpgNotExistsCount, Root.ApplicationSettings.JpgSettings.NotExistsMax);
				this.jpgFiles = (JpgItem[])jpgFileList.ToArray(typeof(JpgItem));
				// Repairs an inner entry flagged with TimeError by putting it halfway between its
				// neighbours. For example, neighbours 100 and 140 give (240 >> 1) = 120. Two
				// adjacent flagged entries cannot be repaired and abort the item. The first entry
				// is not handled by this loop.
				for (int jpgFileIndex = 1; jpgFileIndex < this.jpgFiles.Length - 1; jpgFileIndex++)
				{
					if (this.jpgFiles[jpgFileIndex].TimeError)
					{
						if (this.jpgFiles[jpgFileIndex - 1].TimeError) throw new EncoderException("Коррекция времени: двойная ошибка.");
						if (this.jpgFiles[jpgFileIndex + 1].TimeError) throw new EncoderException("Коррекция времени: двойная ошибка.");
						this.jpgFiles[jpgFileIndex].TimeSeconds = (this.jpgFiles[jpgFileIndex + 1].TimeSeconds + this.jpgFiles[jpgFileIndex - 1].TimeSeconds) >> 1;
						this.AppendMessage(MessageType.Warning,
							"Исправлено:\r\nPrevious={0} < Current={1} < Next={2}.",
							this.jpgFiles[jpgFileIndex - 1].TimeSeconds,
							this.jpgFiles[jpgFileIndex].TimeSeconds,
							this.jpgFiles[jpgFileIndex + 1].TimeSeconds);
					}
				}
				// The last entry has no next slide, so the WMA duration stands in for it. For
				// example, previous 300 and duration 360 give 330.
				if (this.jpgFiles[this.jpgFiles.Length - 1].TimeError)
				{
					if (this.jpgFiles[this.jpgFiles.Length - 2].TimeError) throw new EncoderException("Коррекция времени: двойная ошибка.");
					this.jpgFiles[jpgFiles.Length - 1].TimeSeconds = (this.jpgFiles[this.jpgFiles.Length - 2].TimeSeconds + this.wmaFile.DurationSeconds) >> 1;
					this.AppendMessage(MessageType.Warning,
						"Исправлено:\r\nPrevious={0} < Current={1} < Next={2}.",
						this.jpgFiles[jpgFiles.Length - 2].TimeSeconds,
						this.jpgFiles[jpgFiles.Length - 1].TimeSeconds,
						this.wmaFile.DurationSeconds);
				}
				this.AppendMessage("Список jpg-файлов загружен: Ok.");
				#endregion
				#region Uspf-файл.
				// A uspf item is looked for only with a test directory and lection type "sl" or
				// "sd". PreBuild2 repeats while FileExists reports true, and the first item that
				// reaches PreBuild2Ok is kept.
				if (this.LectionTestDirectoryExists)
				{
					if (this.LectionType == "sl" || this.LectionType == "sd")
					{
						UspfItem uspfItem = new UspfItem(this);
						while (uspfItem.FileExists)
						{
							uspfItem.PreBuild2();
							if (uspfItem.PreBuild2Ok)
							{
								this.uspfItem = uspfItem;
								break;
							}
						}
					}
				}
				#endregion
				// The node's own file counts only if its PreBuild1 succeeded. The jpg size counts
				// each distinct name once.
				this.lectionLength = (this.LectionNode.LectionPreBuild1Ok ? this.LectionNode.FileLength : 0) + this.wmaFile.FileLength + jpgFileLength;
				if (this.uspfItem != null && this.uspfItem.PreBuild2Ok) this.lectionLength += this.uspfItem.FileLength;
				this.lectionPreBuild2Ok = true;
				// Bytes to mebibytes: 52428800 / 1048576 = 50.00.
				this.AppendMessage("Исходный размер: {0:00.00}Mb.", this.lectionLength / 1048576.0);
				this.AppendMessage(MessageType.Ok, "Предварительная загрузка данных: Ok.");
				this.StatusIncrement();
				#endregion
			}
			catch (EncodingException exception)
			{
				// A second pass already used EncodingCatch, so the problem is final. This marks
				// the error and unchecks the row.
				if (EncodingErrorFlag)
				{
					this.AppendMessage(MessageType.Error, exception.Message);
					this.SetStatusError();
					this.LectionNode.ForeColor = Color.Red;
					this.Checked = false;
				}
				else
				{
					this.AppendMessage(MessageType.Warning, exception.Message);
					// Rethrown so the caller can run PreBuild2 again with EncodingErrorFlag set.
					throw exception;
				}
			}
			catch (Exception exception)
			{
				// Every other failure, including the format checks, is logged and marks the item
				// as failed without rethrowing.
				this.AppendMessage(MessageType.Error, exception.Message);
				this.SetStatusError();
			}
			finally
			{
				ussfLines = null;
				try
				{
					if (jpgFileNameList != null)
					{
						if (jpgFileNameList.Count > 0) jpgFileNameList.Clear();
						jpgFileNameList = null;
					}
				}
				catch {}
				try
				{
					if (jpgFileList != null)
					{
						if (jpgFileList.Count > 0) jpgFileList.Clear();
						jpgFileList = null;
					}
				}
				catch {}
			}
		}

		/// <summary>
		/// The order matters. LoadImages produces the time list, hashes, thumbnail and unit number
		/// that SaveFiles writes. The WMA must be encoded before SaveFiles hashes and moves it.
		/// CompressFiles archives the folder that SaveFiles fills. Exceptions from the first three
		/// steps propagate to the caller, while CompressFiles handles its own.
		/// </summary>
		public void Build()
		{
			this.LoadImages();
			this.wmaFile.Encode();
			this.SaveFiles();
			this.CompressFiles();
		}

		/// <summary>
		/// Reuses one bitmap of OriginalSize and one Graphics for every slide, and loads each
		/// distinct name once. Duplicates are found first by name and then by destination MD5, and
		/// both reuse the first image's index. For example, a.jpg@0, b.jpg@30, a.jpg@60 and
		/// c.jpg@90, where c has the same content as b, give times (0,0), (1,30), (0,60), (1,90).
		/// Only a and b get indexes. Images with zero length get an index but no time entry.
		/// </summary>
		public void LoadImages()
		{
			DateTime beginTimestamp = DateTime.Now;
			Hashtable jpgFilesName = new Hashtable();
			Hashtable jpgFilesMD5Hash = new Hashtable();
			int jpgEncodingCount = 0;
			int jpgNotExistsCount = 0;
			int jpgFileIndex = 0;
			// Every JPEG save here uses the system JPEG encoder with the quality taken from
			// JpgSettings.Compression.
			ImageCodecInfo encoderInfo = this.GetEncoderInfo("image/jpeg");
			System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;
			EncoderParameters encoderParameters = new EncoderParameters(1);
			EncoderParameter encoderParameter = new EncoderParameter(encoder, Root.ApplicationSettings.JpgSettings.Compression);
			encoderParameters.Param[0] = encoderParameter;
			StringCollection jpgFileNameList = new StringCollection();
			bool jpgThumbnailFlag = true;
			using (Bitmap bitmap = new Bitmap(
					   Root.ApplicationSettings.JpgSettings.OriginalSize.Width,
					   Root.ApplicationSettings.JpgSettings.OriginalSize.Height,
					   PixelFormat.Format24bppRgb))
			{
				bitmap.SetResolution(
					Root.ApplicationSettings.JpgSettings.ResolutionDpi,
					Root.ApplicationSettings.JpgSettings.ResolutionDpi);
				// Copies Root.PropertyTagSoftwareUsed onto the shared bitmap when SoftwareUsed is
				// set.
				if (Root.ApplicationSettings.JpgSettings.SoftwareUsed) bitmap.SetPropertyItem(Root.PropertyTagSoftwareUsed);
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					// SourceCopy makes drawn pixels replace what the shared bitmap held before,
					// with no blending.
					graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
					graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
					graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
					graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					foreach (JpgItem jpgFile in this.jpgFiles)
					{
						if (!jpgFileNameList.Contains(jpgFile.JpgFileName))
						{
							if (jpgFile.PreBuild2Ok)
							{
								jpgFile.GetMD5SigningSource();
								jpgFile.LoadImage(graphics, bitmap, encoderInfo, encoderParameters);
								// Checked again after LoadImage. If the flag is false at this
								// point, the slide is filled by LoadEmpty and counted as missing,
								// the same as a file that failed PreBuild2.
								if (jpgFile.PreBuild2Ok)
								{
									jpgFile.GetMD5SigningDestination();
								}
								else
								{
									jpgFile.LoadEmpty();
									jpgNotExistsCount++;
								}
							}
							else
							{
								jpgFile.LoadEmpty();
								jpgNotExistsCount++;
							}
							if (!jpgFileNameList.Contains(jpgFile.JpgFileName)) jpgFileNameList.Add(jpgFile.JpgFileName);
							// The thumbnail comes from the first slide that loaded with a non-zero
							// image length. It is a separate JpgItem that goes through its own
							// hash and thumbnail encode.
							if (jpgThumbnailFlag)
							{
								if (jpgFile.PreBuild2Ok)
								{
									if (jpgFile.ImageLength > 0)
									{
										JpgItem jpgThumbnail = new JpgItem(this, jpgFile.JpgFileName, -1, jpgFile.TimeSeconds.ToString());
										jpgThumbnail.GetMD5SigningSource();
										jpgThumbnail.LoadImageThumbnail(encoderInfo, encoderParameters);
										jpgThumbnail.GetMD5SigningDestination();
										this.jpgThumbnail = jpgThumbnail;
										jpgThumbnailFlag = false;
									}
								}
							}
							// Counts distinct names other than "empty.jpg". The result is the
							// divisor for the per-slide time reported at the end.
							if (jpgFile.JpgFileName != "empty.jpg") jpgEncodingCount++;
						}
						if (jpgFilesName.Contains(jpgFile.JpgFileName))
						{
							JpgItem jpgFileSameName = (JpgItem)jpgFilesName[jpgFile.JpgFileName];
							this.timeList.Add(new TimeItem(jpgFileSameName.JpgFileIndex, jpgFile.TimeSeconds));
						}
						else
						{
							jpgFilesName.Add(jpgFile.JpgFileName, jpgFile);
							if (jpgFilesMD5Hash.Contains(jpgFile.MD5HashDestination))
							{
								JpgItem jpgFileSameHash = (JpgItem)jpgFilesMD5Hash[jpgFile.MD5HashDestination];
								this.timeList.Add(new TimeItem(jpgFileSameHash.JpgFileIndex, jpgFile.TimeSeconds));
							}
							else
							{
								jpgFilesMD5Hash.Add(jpgFile.MD5HashDestination, jpgFile);
								if (jpgFile.ImageLength > 0)
								{
									this.timeList.Add(new TimeItem(jpgFile.JpgFileIndex = jpgFileIndex++, jpgFile.TimeSeconds));
									this.md5HashListSource.Add(jpgFile.MD5HashSource);
									this.md5HashListDestination.Add(jpgFile.MD5HashDestination);
								}
							}

						}
					}
				}
			}
			// Checked again here, because slides that fail during loading now add to the missing
			// count.
			if (jpgNotExistsCount > Root.ApplicationSettings.JpgSettings.NotExistsMax) throw new EncoderException("Нет {0} jpg-файлов. Допуск не более {1} jpg-файлов.", jpgNotExistsCount, Root.ApplicationSettings.JpgSettings.NotExistsMax);
			#region Obtain Numbering.
			// At most three suitable slides are tried. Each is written to a temporary file with a
			// GUID name in DirectoryOcr, read by OCR and deleted. A failed delete is ignored,
			// except that a thread abort is rethrown.
			if (this.LectionType == "sl" || this.LectionType == "sd")
			{
				int jpgOcrCount = 0;
				foreach (JpgItem jpgFile in jpgFiles)
				{
					if (jpgOcrCount >= 3) break;
					if (jpgFile.PreBuild2Ok && jpgFile.ImageLength > 0)
					{
						string filePath = Path.Combine(Root.DirectoryOcr, string.Format("ocr-{0:N}.jpg", Guid.NewGuid()));
						string ocrText = string.Empty;
						string ocr = string.Empty;
						try
						{
							jpgFile.SaveImageOcr(filePath, encoderInfo, encoderParameters);
							ocrText = jpgFile.GetOcr(filePath);
						}
						finally
						{
							try
							{
								File.Delete(filePath);
							}
							catch (System.Threading.ThreadAbortException)
							{
								throw;
							}
							catch {}
						}
						// Every non-digit becomes '.', and three halving passes reduce runs of up
						// to eight dots to one. For example, "Code 1234 05-06/07" becomes
						// "1234.05.06.07", and setting position 10 gives "1234.05.06;07".
						foreach (char c in ocrText) if (char.IsDigit(c)) ocr += c; else ocr += "."; 
						ocr = ocr.Replace("..", ".");
						ocr = ocr.Replace("..", ".");
						ocr = ocr.Replace("..", ".");
						Match match = System.Text.RegularExpressions.Regex.Match(ocr, @"[0-9][0-9][0-9][0-9]\.[0-9][0-9]\.[0-9][0-9]\.[0-9][0-9]");
						if (match != null && match.Success)
						{
							char[] chars = match.Value.ToCharArray();
							chars[10] = ';';
							this.unitNumber = new string(chars);
							this.AppendMessage(MessageType.Ok, "Успешно распознан код юниты: {0}.", this.unitNumber);
							break;
						}
						jpgOcrCount++;
					}
				}
			}
			#endregion Obtain Numbering.
			// The uspf hashes are computed here, before SaveFiles writes them into the sl2 block.
			if (this.uspfItem != null && this.uspfItem.PreBuild2Ok)
			{
				this.uspfItem.GetMD5Signing();
			}
			this.jpgEncodingCount = jpgEncodingCount;
			DateTime endTimestamp = DateTime.Now;
			this.jpgEncodingTime = endTimestamp.Subtract(beginTimestamp);
			// Shows the total slide time and the average per counted slide.
			this.AppendMessage("Время перекодирования слайдов: {0:hh\\:mm\\:ss\\.fff}/{1:0.000}.", this.jpgEncodingTime, this.jpgEncodingTime.TotalSeconds / this.jpgEncodingCount);
			this.AppendMessage(MessageType.Ok, "jpg-файлы загружены: Ok.");
			this.StatusIncrement();
		}

		private ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
			// A linear search by MIME type. If no encoder matches, an EncoderException is thrown
			// instead of returning null.
			for (int encoderIndex = 0; encoderIndex < encoders.Length; encoderIndex++) if (encoders[encoderIndex].MimeType == mimeType) return encoders[encoderIndex];
			throw new EncoderException("Не найден кодек image/jpeg.");
		}

		/// <summary>
		/// Builds the new ussf text and the sl2 file fully in memory and writes files only
		/// afterwards. The ussf holds the new WMA name, then lines like "0003.jpg||0075" for index
		/// 3 at 75 seconds.
		/// </summary>
		public void SaveFiles()
		{
			byte[] ussfArray = new byte[0];
			using (MemoryStream ussfStream = new MemoryStream())
			{
				StreamWriter ussfWriter = new StreamWriter(ussfStream, Root.ApplicationSettings.AllSettings.EncodingOut);
				try
				{
					ussfWriter.WriteLine(this.wmaFile.WmaFileNameNew);
					foreach (TimeItem time in this.timeList) ussfWriter.WriteLine("{0:0000}.jpg||{1:0000}", time.Index, time.TimeSeconds);
					// Closing flushes the writer into the stream first. MemoryStream.ToArray still
					// works after the stream is closed.
					ussfWriter.Close();
					ussfArray = ussfStream.ToArray();
				}
				finally
				{
					ussfWriter.Dispose();
				}
			}
			this.wmaFile.GetMD5SigningSource();
			this.wmaFile.GetMD5SigningDestination();

			MD5CryptoServiceProvider md5sp1 = new MD5CryptoServiceProvider();
			byte[] ussfSourceBin = File.ReadAllBytes(this.LectionUssfFilePathSource);
			// Hashes the raw bytes of the original ussf file, not the parsed lines.
			MD5Hash ussfSourceHash = new MD5Hash(md5sp1.ComputeHash(ussfSourceBin));
			md5sp1.Clear();

			byte[] sl2Array = new byte[0];
			using (MemoryStream sl2Stream = new MemoryStream())
			{
				using (BinaryWriter sl2Writer = new BinaryWriter(sl2Stream, Root.ApplicationSettings.UssfSettings.EncodingTry))
				{
					// Header: two fixed bytes, program version as byte Major, byte Minor, short
					// Build and short Revision, then the int32 code page of EncodingOut.
					sl2Writer.Write(new byte[] {0x4C, 0x45});
					sl2Writer.Write((byte)Root.ApplicationSettings.AllSettings.VersionProgram.Major);
					sl2Writer.Write((byte)Root.ApplicationSettings.AllSettings.VersionProgram.Minor);
					sl2Writer.Write((short)Root.ApplicationSettings.AllSettings.VersionProgram.Build);
					sl2Writer.Write((short)Root.ApplicationSettings.AllSettings.VersionProgram.Revision);
					sl2Writer.Write(Root.ApplicationSettings.AllSettings.EncodingOut.CodePage);
					using (MemoryStream sl2PlusStream = new MemoryStream())
					{
						using (BinaryWriter sl2PlusWriter = new BinaryWriter(sl2PlusStream, Root.ApplicationSettings.AllSettings.EncodingOut))
						{
							// This goes to the outer writer, so this GUID copy lands in the header
							// before the block hash and is not covered by it.
							sl2Writer.Write(lectionGuid.ToByteArray());
							// A two-byte type code, with one shared code for every type other than
							// sl, sd and st.
							switch (this.LectionType)
							{
								case "sl": sl2PlusWriter.Write(new byte[] {0x73, 0x6C}); break;
								case "sd": sl2PlusWriter.Write(new byte[] {0x73, 0x64}); break;
								case "st": sl2PlusWriter.Write(new byte[] {0x73, 0x74}); break;
								default: sl2PlusWriter.Write(new byte[] {0x73, 0x75}); break;
							}
							sl2PlusWriter.Write((short)this.LectionNumber);
							// Takes five bytes either way, which keeps the fields that follow at
							// fixed offsets. For example, "1234.05.06;07" splits on '.' and ';'
							// into short 1234 and bytes 5, 6, 7.
							if (this.unitNumber.Length == 13)
							{
								string[] unitArray = this.unitNumber.Split('.', ';');
								if (unitArray.Length == 4)
								{
									sl2PlusWriter.Write(short.Parse(unitArray[0]));
									sl2PlusWriter.Write(byte.Parse(unitArray[1]));
									sl2PlusWriter.Write(byte.Parse(unitArray[2]));
									sl2PlusWriter.Write(byte.Parse(unitArray[3]));
								}
								else
								{
									sl2PlusWriter.Write(new byte[5]);
								}
							}
							else
							{
								sl2PlusWriter.Write(new byte[5]);
							}
							sl2PlusWriter.Write((short)this.wmaFile.DurationSeconds);
							sl2PlusWriter.Write(this.jpgThumbnail.MD5HashSource.Value);
							sl2PlusWriter.Write(this.jpgThumbnail.MD5HashDestination.Value);
							sl2PlusWriter.Write(this.wmaFile.MD5HashSource.Value);
							sl2PlusWriter.Write(this.wmaFile.MD5HashDestination.Value);
							// Lections without a usable uspf still write two MD5Hash.Empty values,
							// keeping the layout fixed.
							if (this.uspfItem != null && this.uspfItem.PreBuild2Ok)
							{
								sl2PlusWriter.Write(this.uspfItem.MD5HashSource.Value);
								sl2PlusWriter.Write(this.uspfItem.MD5HashDestination.Value);
							}
							else
							{
								sl2PlusWriter.Write(MD5Hash.Empty.Value);
								sl2PlusWriter.Write(MD5Hash.Empty.Value);
							}
							sl2PlusWriter.Write(ussfSourceHash.Value);
							MD5CryptoServiceProvider md5sp2 = new MD5CryptoServiceProvider();
							sl2PlusWriter.Write(md5sp2.ComputeHash(ussfArray));
							md5sp2.Clear();
							md5sp2 = null;
							// BinaryWriter writes strings with a length prefix in EncodingOut, so
							// these two fields have variable length.
							sl2PlusWriter.Write(this.GroupHeader);
							sl2PlusWriter.Write(this.LectionName);
							// One source and destination hash pair per unique non-empty image, in
							// index order.
							for (int md5Index = 0; md5Index < this.md5HashListDestination.Count; md5Index++)
							{
								MD5Hash md5HashSource = (MD5Hash)this.md5HashListSource[md5Index];
								sl2PlusWriter.Write(md5HashSource.Value);
								MD5Hash md5HashDestination = (MD5Hash)this.md5HashListDestination[md5Index];
								sl2PlusWriter.Write(md5HashDestination.Value);
							}
							sl2PlusWriter.Write(lectionGuid.ToByteArray());
							// Closed before ToArray so everything is flushed. The hash below
							// covers exactly these bytes.
							sl2PlusWriter.Close();
						}
						MD5CryptoServiceProvider md5sp3 = new MD5CryptoServiceProvider();
						byte[] sl2PlusArray = sl2PlusStream.ToArray();
						// The MD5 of the block goes ahead of the block itself, so the block's
						// contents can be checked against it.
						sl2Writer.Write(md5sp3.ComputeHash(sl2PlusArray));
						md5sp3.Clear();
						md5sp3 = null;
						sl2Writer.Write(sl2PlusArray);
					}
					sl2Writer.Close();
					sl2Array = sl2Stream.ToArray();
				}
			}
			if(!Directory.Exists(this.LectionDirectoryPathDestination)) Directory.CreateDirectory(this.LectionDirectoryPathDestination);
			this.wmaFile.Move();
			// Only slides with an index above -1 are saved, which by the LoadImages dedup means
			// only the unique images.
			foreach (JpgItem jpgFile in this.jpgFiles) if (jpgFile.JpgFileIndex > -1) jpgFile.SaveImage();
			File.WriteAllBytes(this.LectionUssfFilePathNew, ussfArray);
			this.jpgThumbnail.SaveImageThumbnail();
			File.WriteAllBytes(this.FilePathSL2, sl2Array);
			if (this.uspfItem != null && this.uspfItem.PreBuild2Ok) this.uspfItem.SaveQuestions();
			DirectoryInfo directory = new DirectoryInfo(this.LectionDirectoryPathDestination);
			// When ReadOnly is set, every destination file gets DateTimeToday as its write time
			// and the ReadOnly plus Archive attributes. Final resets the attributes before
			// deleting.
			if (Root.ApplicationSettings.AllSettings.ReadOnly)
			{
				foreach (FileInfo file in directory.GetFiles())
				{
					file.LastWriteTimeUtc = Root.ApplicationSettings.AllSettings.DateTimeToday;
					file.Attributes = FileAttributes.ReadOnly | FileAttributes.Archive;
				}
			}
			this.AppendMessage(MessageType.Ok, "Файлы сохранены: Ok.");
			this.StatusIncrement();
		}

		public void CompressFiles()
		{
			try
			{
				// Root._7zProcess is shared. The configured argument format gets the archive path
				// as {0} and a wildcard over the destination folder as {1}.
				Root._7zProcess.StartInfo.Arguments = string.Format(Root.ApplicationSettings.Archiver7zSettings.Arguments, FilePath7z, Path.Combine(LectionDirectoryPathDestination, @"*"));
				Root._7zProcess.Start();
				Root._7zProcess.WaitForExit();
				// The wait is synchronous, and any non-zero exit code is treated as failure.
				if (Root._7zProcess.ExitCode != 0) throw new EncoderException("Ошибка 7-Zip архивирования: ({0})!", Root._7zProcess.ExitCode);
				this.AppendMessage(MessageType.Ok, "7-Zip архивирование: Ok.");
				this.StatusIncrement();
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception exception)
			{
				// Errors stay inside this item and only mark it failed. Thread aborts still
				// propagate.
				this.AppendMessage(MessageType.Error, exception.Message);
				this.SetStatusError();
				this.LectionNode.ForeColor = Color.Red;
				this.Checked = false;
			}
		}

		public void Final()
		{
			// When removal is enabled, the attributes are reset first so read-only files from
			// SaveFiles can be deleted. Any deletion failure other than an abort is ignored.
			DirectoryInfo directory = new DirectoryInfo(this.LectionDirectoryPathDestination);
			// Delete Directory.
			if (Root.ApplicationSettings.DirectoryDestinationRemove && directory.Exists)
			{
				try
				{
					foreach (FileInfo file in directory.GetFiles())
					{
						file.Attributes = FileAttributes.Normal;
						file.Delete();
					}
					directory.Delete();
				}
				catch (System.Threading.ThreadAbortException)
				{
					throw;
				}
				catch {}
			}
			FileInfo file7z = new FileInfo(this.FilePath7z);
			if (Root.ApplicationSettings.AllSettings.ReadOnly)
			{
				file7z.LastWriteTimeUtc = Root.ApplicationSettings.AllSettings.DateTimeToday;
				file7z.Attributes = FileAttributes.ReadOnly | FileAttributes.Archive;
			}
			// The archive size, with lectionLength, feeds the ratio in FinalCrossThread. After
			// this, all build data is dropped and buildFinalize is set.
			this.lectionLength7z = file7z.Length;
			this.wmaFile = null;
			this.jpgFiles = null;
			this.jpgThumbnail = null;
			this.uspfItem = null;
			this.unitNumber = null;
			this.timeList = null;
			this.md5HashListSource = null;
			this.md5HashListDestination = null;

			this.buildFinalize = true;
			this.AppendMessage("Конечный размер (7z): {0:00.00}Mb.", file7z.Length / 1048576.0);
			this.ListView.Invoke(new ProcessHandler(this.FinalCrossThread));
		}

		public void FinalCrossThread()
		{
			// For example, 100 MB of source and a 40 MB archive give "040%(2.500)".
			this.SubItems[1].Text = string.Format("{0:000}%({1:0.000})", 100.0 * lectionLength7z / lectionLength, (double)lectionLength / lectionLength7z);
			this.Checked = false;
		}
		#endregion
	}
}
