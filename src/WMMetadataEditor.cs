/*
 * Reads and writes header metadata of a Windows Media file through the COM metadata editor in
 * WMVCore.dll. The constructor creates the editor, opens the file and queries the same object for
 * IWMHeaderInfo3, which every later call uses. Each property fetches one named file-level
 * attribute through GetAttribute, checks its type and size, and decodes its little-endian bytes.
 * AddMarker and AddScript write only when the instance was created writable and throw otherwise.
 * Dispose must be called explicitly to flush a writable editor and close the file, because the
 * finalizer does neither.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace LectionEncoder2
{
	public class WMMetadataEditor : IDisposable
	{
		#region Описание типов

		/// <summary>
		/// These values are passed through COM as raw integers, so the numbers must stay as they
		/// are.
		/// </summary>
		private enum CodecInfoType
		{
			Audio = 0,
			Video = 1,
			/// <summary>
			/// All bits set, the SDK's value for a codec entry that is neither audio nor video;
			/// unchecked keeps the cast a plain constant.
			/// </summary>
			Unknown = unchecked((int)0XFFFFFFFF),
		} // enum CodecInfoType

		/// <summary>
		/// Type codes exchanged with the native calls, which interpret them by number, so no value
		/// may be changed or reordered.
		/// </summary>
		private enum AttributeDataType
		{
			DWord = 0,
			String = 1,
			Binary = 2,
			Bool = 3,
			QWord = 4,
			Word = 5,
			Guid = 6,
		} // enum AttributeDataType

		/// <summary>
		/// Pairs an attribute's type code with its raw value bytes as GetAttribute returned them,
		/// and is read-only after construction.
		/// </summary>
		private struct WMAttribute
		{
			AttributeDataType attributeType;

			public AttributeDataType AttributeType
			{
				get { return this.attributeType; }
			} // AttributeType

			byte[] attributeValue;

			public byte[] AttributeValue
			{
				get { return this.attributeValue; }
			} // AttributeValue

			public WMAttribute(AttributeDataType AttributeType,byte[] AttributeValue)
			{
				this.attributeType = AttributeType;
				this.attributeValue = AttributeValue;
			} // WMAttribute
		} // struct WMAttribute
		#endregion

		#region Объявления

		/// <summary>
		/// Set by the first Dispose call so that later calls do nothing.
		/// </summary>
		private bool								isDisposed;
		/// <summary>
		/// Fixed at construction, this controls AddMarker, AddScript and the flush in Dispose.
		/// </summary>
		private bool								isWritable;
		private IWMMetadataEditor					wmMetadataEditor;
		private IWMHeaderInfo3						headerInfo3;

		#region WMCreateEditor

		/// <summary>
		/// Creates the native editor object and returns it through the out parameter, with an
		/// HRESULT code as the return value.
		/// </summary>
		[DllImport("WMVCore.dll",
				   ExactSpelling = true,
				   CharSet = CharSet.Unicode,
				   SetLastError = true,
				   CallingConvention = CallingConvention.StdCall)]
		private static extern uint WMCreateEditor
		(
			[MarshalAs(UnmanagedType.Interface)] out	IWMMetadataEditor wmMetadataEditor
		);

		#endregion WMCreateEditor

		#region IWMHeaderInfo3 Interface

		/// <summary>
		/// Because the interface is IUnknown-based, methods map to native vtable slots purely by
		/// their order; the inherited header-info methods come first, and moving, removing or
		/// inserting any method breaks every call after it.
		/// </summary>
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		[Guid("15CC68E3-27CC-4ecd-B222-3F5D02D80BD5")]
		[ComImport]
		private interface IWMHeaderInfo3
		{
			uint GetAttributeCount([In] ushort StreamNumber,out ushort AttributeCount);

			uint GetAttributeByIndex
			(
				[In]			ushort AttributeIndex,
				[In][Out]	ref ushort StreamNumber,
				[Out]		[MarshalAs(UnmanagedType.LPWStr)]	string AttributeName,
				[In][Out]	ref ushort AttributeNameLen,
							out AttributeDataType AttributeDataType,
				[Out]		[MarshalAs(UnmanagedType.LPArray)]	byte[] AttributeValue,
				[In][Out]	ref ushort AttributeLength
			);

			/// <summary>
			/// GetAttribute calls this twice: first with a null buffer to learn the length, then
			/// with a buffer of that size.
			/// </summary>
			uint GetAttributeByName
			(
				[In][Out]	ref ushort StreamNumber,
				[Out]		[MarshalAs(UnmanagedType.LPWStr)]	string AttributeName,
							out AttributeDataType AttributeDataType,
				[Out]		[MarshalAs(UnmanagedType.LPArray)]	byte[] AttributeValue,
				[In][Out]	ref ushort AttributeLength
			);

			uint SetAttribute
			(
				[In]		ushort StreamNumber,
				[In]		[MarshalAs(UnmanagedType.LPWStr)]	string AttributeName,
				[In]		AttributeDataType AttributeDataType,
				[In]		[MarshalAs(UnmanagedType.LPArray)]	byte[] AttributeValue,
				[In]		ushort AttributeLength
			);

			uint GetMarkerCount(out ushort MarkerCount);

			uint GetMarker
			(
				[In]			ushort MarkerIndex,
				[Out]		[MarshalAs(UnmanagedType.LPWStr)]	string MarkerName,
				[In][Out]	ref ushort MarkerNameLen,
				out			ulong MarkerTime
			);

			uint AddMarker
			(
				[In]		[MarshalAs(UnmanagedType.LPWStr)]	string MarkerName,
				[In]		ulong MarkerTime
			);

			uint RemoveMarker([In] ushort MarkerIndex);

			uint GetScriptCount(out ushort ScriptCount);

			uint GetScript
			(
				[In]			ushort ScriptIndex,
				[Out]		[MarshalAs(UnmanagedType.LPWStr)]	string CommandType,
				[In][Out]	ref ushort CommandTypeLen,
				[Out]		[MarshalAs(UnmanagedType.LPWStr)] string Command,
				[In][Out]	ref ushort CommandLen,
				out			ulong ScriptTime
			);

			uint AddScript
			(
				[In]		[MarshalAs(UnmanagedType.LPWStr)] string CommandType,
				[In]		[MarshalAs(UnmanagedType.LPWStr)] string Command,
				[In]		ulong ScriptTime
			);

			uint RemoveScript([In] ushort ScriptIndex);

			uint GetCodecInfoCount(out uint CodecInfoCount);

			uint GetCodecInfo
			(
				[In]			uint CodecIndex,
				[In][Out]	ref ushort CodecNameLen,
				[Out]		[MarshalAs(UnmanagedType.LPWStr)]	string CodecName,
				[In][Out]	ref ushort CodecDescriptionLen,
				[Out]		[MarshalAs(UnmanagedType.LPWStr)] string CodecDescription,
				out			CodecInfoType CodecType,
				[In][Out]	ref ushort CodecInfoLen,
				[Out]		[MarshalAs(UnmanagedType.LPArray)]	byte[] CodecInfo
			);

			uint GetAttributeCountEx
			(
				[In]		ushort StreamNumber,
				[Out]		out ushort AttributeCount
			);

			uint GetAttributeIndices
			(
				[In]		ushort StreamNumber,
				[In][MarshalAs(UnmanagedType.LPWStr)]	string Name,
				[In]		ref ushort LanguageIndex,
				[Out]		[MarshalAs(UnmanagedType.LPArray)] ushort[] Indices,
				[In][Out]	ref ushort Count
			);

			uint GetAttributeByIndexEx
			(
				[In]		ushort StreamNumber,
				[In]		ushort AttributeIndex,
				[Out]		[MarshalAs(UnmanagedType.LPWStr)]	string AttributeName,
				[In][Out]	ref ushort AttributeNameLen,
				out			AttributeDataType AttributeDataType,
				out			ushort LanguageIndex,
				[Out]		[MarshalAs(UnmanagedType.LPArray)]	byte[] AttributeValue,
				[In][Out]	ref uint AttributeLen
			);

			uint ModifyAttribute
			(
				[In]		ushort StreamNumber,
				[In]		ushort AttributeIndex,
				[In]		AttributeDataType AttributeDataType,
				[In]		ushort LanguageIndex,
				[In]		[MarshalAs(UnmanagedType.LPArray)]	byte[] AttributeValue,
				[In]		uint AttributeLength
			);

			uint AddAttribute
			(
				[In]		ushort StreamNumber,
				[In]		[MarshalAs(UnmanagedType.LPWStr)]	string Name,
				out			ushort AttributeIndex,
				[In]		AttributeDataType AttributeDataType,
				[In]		ushort LanguageIndex,
				[In]		[MarshalAs(UnmanagedType.LPArray)]	byte[] AttributeValue,
				[In]		uint AttributeLength
			);

			uint DeleteAttribute
			(
				[In]		ushort StreamNumber,
				[In]		ushort AttributeIndex
			);

			uint AddCodecInfo
			(
				[In]		[MarshalAs(UnmanagedType.LPWStr)] string CodecName,
				[In]		[MarshalAs(UnmanagedType.LPWStr)] string CodecDescription,
				[In]		CodecInfoType CodecType,
				[In]		ushort CodecInfoLength,
				[In]		[MarshalAs(UnmanagedType.LPArray)] byte[] CodecInfo
			);
		} // interface IWMHeaderInfo3

		#endregion IWMHeaderInfo3 Interface

		#region IWMMetadataEditor Interface

		/// <summary>
		/// Only the three methods this class uses are declared, in their native vtable order.
		/// </summary>
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		[Guid("96406BD9-2B2B-11d3-B36B-00C04F6108FF")]
		[ComImport]
		private interface IWMMetadataEditor
		{
			uint Open([In][MarshalAs(UnmanagedType.LPWStr)] string MediaFilePath);
			uint Close();
			uint Flush();
		} // IWMMetadataEditor
		#endregion IWMMetadataEditor Interface
		#endregion Объявления

		#region Конструктор/деструктор

		/// <summary>
		/// Инициализирует контейнер для Windows Media метаданных.
		/// </summary>
		/// <param name="MediaFilePath">Путь к файлу.</param>
		/// <param name="IsWritable">Можно ли редактировать открываемые метаданные.</param>
		public WMMetadataEditor(string MediaFilePath,bool IsWritable)
		{
			this.isWritable = IsWritable;

			#region Создание контейнера

			// The file is opened on the new editor before any header call is made.
			WMCreateEditor(out this.wmMetadataEditor);
			this.wmMetadataEditor.Open(MediaFilePath);

			#endregion Создание контейнера

			#region Получение IWMHeaderInfo3

			// The cast makes the runtime query the COM object for IWMHeaderInfo3, so both fields
			// refer to the same native object.
			this.headerInfo3 = (IWMHeaderInfo3)this.wmMetadataEditor;

			#endregion Получение IWMHeaderInfo3
		} // WMMetadataEditor
		#endregion Конструктор/деструктор

		#region Методы класса

		/// <summary>
		/// Добавляет VII маркер.
		/// </summary>
		/// <param name="TimeItem">Объект времени.</param>
		public void AddMarker(TimeItem TimeItem)
		{
			if (this.isWritable)
			{
				// The marker name is the item's index padded to four digits, so index 7 gives
				// "0007", placed at TimeTicks.
				this.headerInfo3.AddMarker(TimeItem.Index.ToString("0000"),TimeItem.TimeTicks);
			}
			else
			{
				throw new EncoderException("Метаданные открыты для чтения.");
			}
		} // AddMarker

		/// <summary>
		/// Добавляет slide- переход.
		/// </summary>
		/// <param name="TimeItem">Объект времени.</param>
		public void AddScript(TimeItem TimeItem)
		{
			if (this.isWritable)
			{
				// Adds a script command of type "01" whose text is the four-digit index, so index
				// 7 gives the command "0007".
				this.headerInfo3.AddScript("01",TimeItem.Index.ToString("0000"),TimeItem.TimeTicks);
			}
			else
			{
				throw new EncoderException("Метаданные открыты для чтения.");
			}
		} // AddScript
		#endregion Методы класса

		#region Свойства

		/// <summary>
		/// Значение атрибута Bitrate.
		/// </summary>
		public int Bitrate
		{
			get
			{
				WMAttribute wmAttribute = GetAttribute("Bitrate");

				#region Контроль ошибок

				// A DWORD attribute must come back as exactly 4 bytes; any other size or type
				// throws.
				if (wmAttribute.AttributeValue == null || wmAttribute.AttributeValue.Length != 4)
				{
					throw new EncoderException("Ошибка чтения атрибута \"Bitrate\".");
				}

				if (wmAttribute.AttributeType != AttributeDataType.DWord)
				{
					throw new EncoderException("Ошибка чтения атрибута \"Bitrate\".");
				}
				#endregion Контроль ошибок

				int bitrate = 0;

				// The bytes are assembled little-endian, so {0x00,0x7D,0x00,0x00} gives 0x7D00,
				// which is 32000.
				for (int i = 0;i < 4;i++)			
				{
					bitrate |= wmAttribute.AttributeValue[i] << (i * 8);
				}

				return bitrate;
			}
		} // Bitrate

		/// <summary>
		/// Значение атрибута Seekable.
		/// </summary>
		public bool Seekable
		{
			get
			{
				WMAttribute wmAttribute = GetAttribute("Seekable");

				#region Контроль ошибок

				if (wmAttribute.AttributeValue == null || wmAttribute.AttributeValue.Length != 4)
				{
					throw new EncoderException("Ошибка чтения атрибута \"Seekable\".");
				}

				if (wmAttribute.AttributeType != AttributeDataType.Bool)
				{
					throw new EncoderException("Ошибка чтения атрибута \"Seekable\".");
				}
				#endregion Контроль ошибок

				// The result is true only for the exact bytes 1,0,0,0, and any other value,
				// including other nonzero ones, reads as false.
				return wmAttribute.AttributeValue[0] == 1 &&
					   wmAttribute.AttributeValue[1] == 0 &&
					   wmAttribute.AttributeValue[2] == 0 &&
					   wmAttribute.AttributeValue[3] == 0;
			}
		} // Seekable

		/// <summary>
		/// Значение атрибута Duration.
		/// </summary>
		public TimeSpan Duration
		{
			get
			{
				WMAttribute wmAttribute = GetAttribute("Duration");

				#region Контроль ошибок

				// A QWORD attribute must be exactly 8 bytes long.
				if (wmAttribute.AttributeValue == null || wmAttribute.AttributeValue.Length != 8)
				{
					throw new EncoderException("Ошибка чтения атрибута \"Duration\".");
				}

				if (wmAttribute.AttributeType != AttributeDataType.QWord)
				{
					throw new EncoderException("Ошибка чтения атрибута \"Duration\".");
				}
				#endregion Контроль ошибок

				long duration = 0;

				for (int i = 0;i < 8;i++)
				{
					// Each byte is widened to long before shifting, because an int shifted by 32
					// or more would wrap the shift count and lose the high bytes.
					duration |= ((long)wmAttribute.AttributeValue[i]) << (i * 8);
				}

				// The value is used as TimeSpan ticks of 100 ns each, so 10,000,000 means one
				// second.
				return new TimeSpan(duration);
			}
		} // Duration

		/// <summary>
		/// Значение атрибута Author.
		/// </summary>
		public string Author
		{
			get
			{
				WMAttribute wmAttribute = GetAttribute("Author");

				// A missing buffer is read as an empty author rather than an error.
				if (wmAttribute.AttributeValue == null)
				{
					return string.Empty;
				}

				#region Контроль ошибок

				if (wmAttribute.AttributeType != AttributeDataType.String)
				{
					throw new EncoderException("Ошибка чтения атрибута \"Author\".");
				}
				#endregion Контроль ошибок

				// A value of 2 bytes or less, a lone UTF-16 terminator, has no text to read.
				if (wmAttribute.AttributeValue.Length <= 2)
				{
					return string.Empty;
				}

				string authorName = string.Empty;

				using (MemoryStream memoryStream = new MemoryStream(wmAttribute.AttributeValue,false))
				{
					// The bytes are decoded as UTF-16 little-endian unless a byte-order mark says
					// otherwise.
					using (StreamReader streamReader = new StreamReader(memoryStream,Encoding.Unicode,true))
					{
						authorName = streamReader.ReadToEnd();
					}
				}

				// The last character, the stored terminator, is dropped: the bytes for "Ab" plus a
				// zero character decode to "Ab\0" and return "Ab".
				return authorName.Substring(0,authorName.Length - 1);
			}
		} // Author
		#endregion Свойства

		#region Внутренние методы

		/// <summary>
		/// Fetches a file-level attribute, stream 0, by name in two calls: the first passes no
		/// buffer and receives the needed byte length, and the second fills a buffer of that
		/// length. A length of zero yields an empty array, not null.
		/// </summary>
		private WMAttribute GetAttribute(string AttributeName)
		{
			ushort streamNumber = 0;
			AttributeDataType type;
			byte[] data = null;
			ushort dataLength = 0;

			unchecked
			{
				this.headerInfo3.GetAttributeByName(ref streamNumber,AttributeName,out type,data,ref dataLength);
			}
			data = new byte[dataLength];
			unchecked
			{
				this.headerInfo3.GetAttributeByName(ref streamNumber,AttributeName,out type,data,ref dataLength);
			}

			return new WMAttribute(type,data);
		} // GetAttribute

		private void Flush()
		{
			if (this.wmMetadataEditor != null)
			{
				this.wmMetadataEditor.Flush();
			}
		} // Flush

		private void Close()
		{
			if (this.wmMetadataEditor != null)
			{
				this.wmMetadataEditor.Close();
			}
		} // Close

		/// <summary>
		/// Only an explicit Dispose reaches the COM object: a writable editor is flushed before
		/// Close so its additions are written first, while the finalizer path only marks the
		/// instance disposed.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (this.isDisposed == false)
			{
				if (disposing == true)
				{
					if (this.isWritable)
					{
						Flush();
					}
					Close();
				}
			}
			this.isDisposed = true;
		} // Dispose
		#endregion Внутренние методы

		#region Реализация IDisposable

		/// <summary>
		/// Обязательная реализация метода Dispose от интерфейса IDisposable.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// The finalizer is no longer needed once cleanup has run.
			GC.SuppressFinalize(this);
		} // Dispose

		/// <summary>
		/// Подстраховка, если явно Dispose не вызван.
		/// </summary>
		~WMMetadataEditor()
		{
			// This runs with disposing set to false, so it releases nothing and only sets the
			// flag.
			Dispose(false);
		} // WMMetadataEditor
		#endregion Реализация IDisposable
	} // class WMMetadataEditor
} // namespace LectionEncoder2
