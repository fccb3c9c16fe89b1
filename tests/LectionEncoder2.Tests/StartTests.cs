using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class StartTests
	{
		/// <summary>
		/// The program started from its folder, where the shipped settings, empty.bmp and the
		/// 7-Zip stand-in lie: Root.Main opens the main window, 640x480 inside, not a message box.
		/// </summary>
		[Fact]
		public void StartOpensTheMainWindow()
		{
			ProcessStartInfo startInfo = new ProcessStartInfo("mono", "LectionEncoder2.exe");
			startInfo.UseShellExecute = false;
			startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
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
				}
				finally
				{
					if (!process.HasExited)
						process.Kill();
				}
			}
		}
	}
}
