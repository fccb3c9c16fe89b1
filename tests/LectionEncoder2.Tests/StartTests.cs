using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class StartTests
	{
		/// <summary>
		/// The program started from its folder, where the shipped settings, empty.bmp and the
		/// 7-Zip stand-in lie: Root.Main opens the main window, 640x480 inside, not a message box,
		/// and removes the OCR leftovers of an earlier run from TempOcr, leaving other files.
		/// </summary>
		[Fact]
		public void StartOpensTheMainWindow()
		{
			ProcessStartInfo startInfo = new ProcessStartInfo("mono", "LectionEncoder2.exe");
			startInfo.UseShellExecute = false;
			startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			string directoryOcr = Directory.CreateDirectory(Path.Combine(startInfo.WorkingDirectory, "TempOcr")).FullName;
			string leftover = Path.Combine(directoryOcr, string.Format("ocr-{0:N}.jpg", Guid.NewGuid()));
			string other = Path.Combine(directoryOcr, "keep.txt");
			File.WriteAllText(leftover, string.Empty);
			File.WriteAllText(other, string.Empty);
			using (Process process = Process.Start(startInfo))
			{
				try
				{
					string windows = string.Empty;
					for (int i = 0; i < 300 && !process.HasExited && !windows.Contains("LectionEncoder"); i++)
					{
						Thread.Sleep(100);
						windows = Data.Run("xwininfo", "-root -tree");
					}
					Thread.Sleep(2000);
					windows = Data.Run("xwininfo", "-root -tree");
					Assert.Contains("\"LectionEncoder™ 2\"", windows);
					Assert.Contains(" 640x480+", windows);
					Assert.False(process.HasExited);
					Assert.False(File.Exists(leftover));
					Assert.True(File.Exists(other));
				}
				finally
				{
					File.Delete(other);
					if (!process.HasExited)
						process.Kill();
				}
			}
		}
	}
}
