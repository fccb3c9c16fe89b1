/*
 * Handles the audio file of one lection: checks it on disk, reads its attributes, re-encodes it to
 * a temporary file with the selected encoding profile, writes markers and scripts into that file,
 * hashes both files and moves the result to its final place. The steps depend on each other.
 * PreBuild2 checks extension, existence, length and signature and then calls LoadAttributes, whose
 * bitrate, duration and author feed Encode. EncodeScripts and GetMD5SigningDestination read the
 * temporary file that Encode writes, so they must run before Move takes it away. Progress and
 * problems are reported through the owning lection's messages.
 */
using System;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using LectionEncoder2.WME;


namespace LectionEncoder2
{
	//==========================================================================
	// Лекция
	//==========================================================================
	//
	public sealed class WmaItem
	{
		//======================================================================
		// Private
		//======================================================================
		//
		private LectionItem lectionItem;
		private String wmaFileName;
		//
		private Boolean fileExists = false;
		private Int64 fileLength = 0;
		private Boolean fileLengthTest = false;
		private Boolean fileSignatureTest = false;
		private MD5Hash md5HashSource;
		private MD5Hash md5HashDestination = MD5Hash.Empty;
		/// <summary>
		/// These defaults hold until LoadAttributes replaces them; the bitrate default is the value
		/// IsBitrate20Kbps tests for, so it reports true before any attributes are read.
		/// </summary>
		private int bitrate = 20627;
		/// <summary>
		/// LoadAttributes replaces this on both of its paths; until then Encode would cut the input
		/// at 1:30:00.
		/// </summary>
		private TimeSpan duration = new TimeSpan(1, 30, 0);
		private Boolean seekable = false;
		private String author = String.Empty;
		private Boolean encodeSuccess = false;
		private TimeSpan wmaEncodingTime = new TimeSpan();
		//======================================================================
		// Public
		//======================================================================
		//
		public LectionItem LectionItem
		{
			get
			{
				return this.lectionItem;
			}
		}
		public String WmaFileName
		{
			get
			{
				return this.wmaFileName;
			}
		}
		public String WmaFilePath
		{
			get
			{
				return Path.Combine(this.lectionItem.LectionDirectorySource,
					this.wmaFileName);
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public Boolean FileExists
		{
			get
			{
				return this.fileExists;
			}
		}
		public Int64 FileLength
		{
			get
			{
				return this.fileLength;
			}
		}
		public Boolean FileLengthTest
		{
			get
			{
				return this.fileLengthTest;
			}
		}
		public Boolean FileSignatureTest
		{
			get
			{
				return this.fileSignatureTest;
			}
		}
		public MD5Hash MD5HashSource
		{
			get
			{
				return this.md5HashSource;
			}
		}
		public MD5Hash MD5HashDestination
		{
			get
			{
				return this.md5HashDestination;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public String WmaFileNameTemp
		{
			get
			{
				// {1:N} writes the Guid as 32 hex digits without hyphens, so each lection gets its
				// own temporary name in the shared temp directory.
				return String.Format(
					"{0}-{1:N}.wma",
					this.lectionItem.LectionType,
					this.lectionItem.LectionGuid);
			}
		}
		public String WmaFilePathTemp
		{
			get
			{
				return Path.Combine(Root.ApplicationSettings.DirectoryWMETemp,
					this.WmaFileNameTemp);
			}
		}
		public String WmaFileNameNew
		{
			get
			{
				// The number is zero-padded to four digits: type "X" and number 12 give
				// "X0012.wma".
				return String.Format(
					"{0}{1:0000}.wma",
					this.lectionItem.LectionType,
					this.lectionItem.LectionNumber);
			}
		}
		public String WmaFilePathNew
		{
			get
			{
				return Path.Combine(
					lectionItem.LectionDirectoryPathDestination,
					this.WmaFileNameNew);
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public Boolean PreBuild2Ok
		{
			get
			{
				// True only after PreBuild2 has passed all its checks; any throw there leaves the
				// later flags false.
				return this.fileExists && this.fileLengthTest && this.fileSignatureTest;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public int Bitrate
		{
			get
			{
				return this.bitrate;
			}
		}
		public Boolean IsBitrate20Kbps
		{
			get
			{
				return this.bitrate == 20627;
			}
		}
		public TimeSpan Duration
		{
			get
			{
				return this.duration;
			}
		}
		public int DurationSeconds
		{
			get
			{
				// Fractions of a second are dropped: 5399.9 seconds give 5399.
				return (int) this.duration.TotalSeconds;
			}
		}
		public Boolean Seekable
		{
			get
			{
				return this.seekable;
			}
		}
		public String Author
		{
			get
			{
				return this.author;
			}
		}
		public String Copyright
		{
			get
			{
				// The year is read from the clock on each access, so it is the year of encoding.
				return String.Format("© {0}, {1}",
					Root.ApplicationSettings.WmaSettings.Copyright,
					DateTime.Now.Year);
			}
		}
		public Boolean EncodeSuccess
		{
			get
			{
				return this.encodeSuccess;
			}
		}
		private TimeSpan WmaEncodingTime
		{
			get
			{
				return this.wmaEncodingTime;
			}
		}
		//======================================================================
		// Constructor 
		//======================================================================
		//
		public WmaItem(LectionItem LectionItem, String WmaFileName)
		{
			this.lectionItem = LectionItem;
			this.wmaFileName = WmaFileName;
		}
		//======================================================================
		// LoadAttributes()
		//======================================================================
		//
		private void LoadAttributes()
		{
			using (WMMetadataEditor wmEditor = new WMMetadataEditor(
				this.WmaFilePath, false))
			{
				this.bitrate = wmEditor.Bitrate;
				this.seekable = wmEditor.Seekable;
				if (this.seekable == true)
				{
					this.duration = wmEditor.Duration;
					// Too short is fatal, while too long only warns; when DurationMaxTrim is set,
					// the duration is cut to DurationMax, and Encode then uses it for MarkOut.
					if (this.duration < Root.ApplicationSettings.WmaSettings.DurationMin)
					{
						throw new EncoderException("Время звучания: {0:hh\\:mm\\:ss} < {1:hh\\:mm\\:ss}!",
							this.duration, Root.ApplicationSettings.WmaSettings.DurationMin);
					}
					if (this.duration > Root.ApplicationSettings.WmaSettings.DurationMax)
					{
						this.lectionItem.AppendMessage(MessageType.Warning,
							"Время звучания: {0:hh\\:mm\\:ss} > {1:hh\\:mm\\:ss}!",
							this.duration, Root.ApplicationSettings.WmaSettings.DurationMax);
						if (Root.ApplicationSettings.WmaSettings.DurationMaxTrim == true)
						{
							this.duration = Root.ApplicationSettings.WmaSettings.DurationMax;
							this.lectionItem.AppendMessage(MessageType.Warning,
								"Время звучания будет ограничено: {0:hh\\:mm\\:ss}!",
								this.duration);
						}
					}
				}
				else
				{
					// Without a seekable duration, the length is estimated as 15 seconds past the
					// last slide time: a last slide at 3600 s gives 3615 s. An empty JpgFiles
					// makes the index -1 and throws.
					this.duration = TimeSpan.FromSeconds(
						this.lectionItem.JpgFiles[this.lectionItem.JpgFiles.Length - 1].TimeSeconds + 15);
				}
				this.author = wmEditor.Author;
			}
			// Reached only when nothing above threw, so this message marks success.
			this.lectionItem.AppendMessage("Атрибуты wma-файла: Ok.");
		}
		//======================================================================
		// PreBuild2()
		//======================================================================
		//
		// Предварительное сканирование
		//
		public void PreBuild2()
		{
			// Check extension
			switch (Path.GetExtension(this.wmaFileName))
			{
				// The comparison is exact, so ".WMA" is rejected.
				case ".wma":
				case ".wmv":
				case ".mp3":
				case ".wav":
					break;
				default:
					throw new EncoderException(
						"Неверное рассширение в файле: \"{0}\".",
						this.wmaFileName);
			}
			FileInfo fileInfo = new FileInfo(this.WmaFilePath);
			// Check exists
			if ((this.fileExists = fileInfo.Exists) != true)
			{
				throw new EncoderException(
					"wma-файл лекции не найден: \"{0}\".",
					fileInfo.FullName);
			}
			// Check file length
			if ((this.fileLengthTest =
				(this.fileLength = fileInfo.Length) >=
				Root.ApplicationSettings.WmaSettings.LengthMin) != true)
			{
				throw new EncoderException(
					"wma-файл лекции меньше {0} байт: \"{1}\".",
					Root.ApplicationSettings.WmaSettings.LengthMin,
					fileInfo.FullName);
			}
			// Check signature
			if (Root.ApplicationSettings.WmaSettings.SignatureTest == true)
			{
				// The buffer has the signature's length, and a single Read must fill it; a file
				// whose first bytes differ at any position is rejected.
				Byte[] buffer =
					new Byte[Root.ApplicationSettings.WmaSettings.Signature.Length];
				int fileRead = 0;
				using (FileStream fileStream = fileInfo.OpenRead())
				{
					fileRead = fileStream.Read(buffer, 0, buffer.Length);
					fileStream.Close();
				}
				if (fileRead != buffer.Length)
				{
					throw new EncoderException(
						"Ошибка чтения сигнатуры wma-файла: \"{0}\".",
						fileInfo.FullName);
				}
				for (int i = 0; i < buffer.Length; i++)
				{
					if (Root.ApplicationSettings.WmaSettings.Signature[i] != buffer[i])
					{
						throw new EncoderException(
							"Несовпадение сигнатуры в wma-файле: \"{0}\".",
							fileInfo.FullName);
					}
				}
			}
			// Set even when the signature test is switched off, so PreBuild2Ok then depends on
			// existence and length only.
			this.fileSignatureTest = true;
			this.lectionItem.AppendMessage("Проверка wma-файла: Ok.");
			// Load attributes
			this.LoadAttributes();
		}
		//======================================================================
		// Encode()
		//======================================================================
		//
		// Перекодирование винды на новый лад
		//
		public void Encode()
		{
			DateTime start = DateTime.Now;
			// Both are declared outside the try so the finally block can stop the encoder and
			// remove the source group even when setup fails midway.
			IWMEncoder2 wmEncoder = null;
			IWMEncSourceGroupCollection sourceGroupCollection = null;
			try
			{
				wmEncoder = new WMEncoderClass();
				sourceGroupCollection = wmEncoder.SourceGroupCollection;
				// Create source group
				IWMEncSourceGroup sourceGroup = sourceGroupCollection.Add("LectionEncoder2");
				// Create audio source
				IWMEncAudioSource audioSource = (IWMEncAudioSource)
					sourceGroup.AddSource(SOURCE_TYPE.AUDIO);
				// Set input file
				audioSource.SetInput(this.WmaFilePath,
					String.Empty, String.Empty);
				// MarkOut takes the duration times 1000, in thousandths of a second: 5400 s give
				// 5,400,000, and with a trimmed duration the encoded audio ends at DurationMax.
				audioSource.MarkIn = 0;
				audioSource.MarkOut = this.DurationSeconds * 1000;
				// Set file out 
				IWMEncFile file = wmEncoder.File;
				file.LocalFileName = this.WmaFilePathTemp;
				// Profile
				IWMEncProfile2 profile = new WMEncProfile2Class();
				// The profile XML is taken from the Profiles list at the selected ProfileIndex.
				profile.LoadFromMemory(
					Root.ApplicationSettings.WmaSettings.Profiles[Root.ApplicationSettings.ProfileIndex].OuterXml);
				sourceGroup.Profile = profile;
				// File info
				wmEncoder.DisplayInfo.Title = this.lectionItem.TitleAlternative;
				// Authors shorter than three characters, including the empty one left by Reset,
				// are not written.
				if (this.author.Length >= 3)
				{
					wmEncoder.DisplayInfo.Author = this.author;
					this.lectionItem.AppendMessage(
						"Author: {0}",
						wmEncoder.DisplayInfo.Author);
				}
				wmEncoder.DisplayInfo.Copyright = this.Copyright;
				wmEncoder.DisplayInfo.Description =
					String.Format("Лекция №{0:0000}",
						this.lectionItem.LectionNumber);
				IWMEncAttributes attributes = wmEncoder.Attributes;
				attributes.Add("LectionType", lectionItem.LectionType);
				attributes.Add("LectionNumber", lectionItem.LectionNumber.ToString("0000"));
				attributes.Add("UnitNumber", lectionItem.UnitNumber);
				// Prepare to encode
				wmEncoder.PrepareToEncode(true);
				// Start encoding
				wmEncoder.Start();
				// Write info
				this.lectionItem.AppendMessage(
					"{0}: Encoder Start...",
					this.WmaFilePathTemp);
				// Цикл ожидвния
				while (wmEncoder.RunState != ENCODER_STATE.ENCODER_STOPPED
					&& wmEncoder.ErrorState == 0)
				{
					// Polls once a second; the loop ends when the encoder stops or reports an
					// error, and the calling thread is blocked until then.
					Thread.Sleep(1000);
				}
				// Check stop state
				this.encodeSuccess = wmEncoder.ErrorState == 0;
				//
				DateTime end = DateTime.Now;
				this.wmaEncodingTime = end.Subtract(start);
				//
				if (this.encodeSuccess == true)
				{
					this.lectionItem.AppendMessage(
						"Время перекодирования звуковой дорожки: {0:hh\\:mm\\:ss\\.fff}.",
						this.wmaEncodingTime);
					this.lectionItem.AppendMessage(
						MessageType.Ok,
						"wma-файл перекодирован: Ok.");
					// The lection's status advances only on success.
					this.lectionItem.StatusIncrement();
				}
				else
				{
					this.lectionItem.AppendMessage(
						MessageType.Error,
						"Ошибка перекодирования wma-файла: ({0})!",
						wmEncoder.ErrorState);
				}
				// Clear local file name
				file.LocalFileName = null;
			}
			finally
			{
				try
				{
					// Stop and clear encoder
					if (wmEncoder != null)
					{
						// Cleanup stops an encoder that is still running, for instance after an
						// error ended the loop, then unprepares it and removes the named source
						// group. Errors here are swallowed so they cannot replace an exception
						// coming from the try block.
						if (wmEncoder.RunState !=
							ENCODER_STATE.ENCODER_STOPPED)
						{
							wmEncoder.Stop();
						}
						wmEncoder.PrepareToEncode(false);
					}
					// Remove source group
					if (sourceGroupCollection != null)
					{
						sourceGroupCollection.Remove("LectionEncoder2");
						sourceGroupCollection = null;
					}
					// Free
					wmEncoder = null;
				}
				catch
				{
					// Silent
				}
			}
		}
		//======================================================================
		// EncodeScripts()
		//======================================================================
		//
		// Запись скриптов в wma-файл
		//
		public void EncodeScripts()
		{
			using (WMMetadataEditor wmEditor = new WMMetadataEditor(
				this.WmaFilePathTemp, true))
			{
				// All markers are added before any script, one of each for every entry of the
				// lection's Times.
				foreach (TimeItem timeItem in this.lectionItem.Times)
				{
					wmEditor.AddMarker(timeItem);
				}
				foreach (TimeItem timeItem in this.lectionItem.Times)
				{
					wmEditor.AddScript(timeItem);
				}
			}
		}
		//======================================================================
		// GetMD5SigningSource()
		//======================================================================
		//
		// Получение контрольной суммы для wma-файла
		//
		public void GetMD5SigningSource()
		{
			// The source hash is taken from the original file and the destination hash from the
			// temporary one; each reads the whole file and stores the digest wrapped in an
			// MD5Hash.
			MD5CryptoServiceProvider md5CryptoServiceProvider = new
				MD5CryptoServiceProvider();
			using (FileStream fileStream = File.OpenRead(this.WmaFilePath))
			{
				this.md5HashSource = new MD5Hash(
					md5CryptoServiceProvider.ComputeHash(fileStream));
				fileStream.Close();
			}
			md5CryptoServiceProvider.Clear();
		}
		public void GetMD5SigningDestination()
		{
			MD5CryptoServiceProvider md5CryptoServiceProvider = new
				MD5CryptoServiceProvider();
			using (FileStream fileStream = File.OpenRead(this.WmaFilePathTemp))
			{
				this.md5HashDestination = new MD5Hash(
					md5CryptoServiceProvider.ComputeHash(fileStream));
				fileStream.Close();
			}
			md5CryptoServiceProvider.Clear();
		}
		//======================================================================
		// Move()
		//======================================================================
		//
		// Перемещение временного файла wma в постоянный
		//
		public void Move()
		{
			// File.Move throws if the new file already exists or the temporary one is gone, so it
			// can succeed only once per encoding.
			File.Move(this.WmaFilePathTemp, this.WmaFilePathNew);
		}
		//======================================================================
		// Reset()
		//======================================================================
		//
		// Сброс графы автор
		//
		public void Reset()
		{
			// After this, Encode no longer writes an author, since the empty string fails its
			// length check.
			this.author = String.Empty;
		}
	}
}
