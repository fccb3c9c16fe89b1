/*
 * Tests the audio item of a reviewed lecture. A helper builds a one-lecture menu in a temp
 * directory, opens the main window, clicks its button and returns the first listed item once its
 * review has passed. One test checks the attributes read from the audio and that scripted markers
 * become chapters. The other checks a trimmed encode carrying the title.
 */
using System;
using System.IO;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class WmaItemTests
	{
		/// <summary>
		/// A lecture reviewed from the main window: its audio item as the review leaves it.
		/// </summary>
		static LectionItem Review(string directory, string title, int seconds)
		{
			FormMain form = Ui.Open("sl", Data.Menu(directory, "Блок лекций", Data.Lecture(directory, title, "sl", 12, 3, seconds)));
			Ui.Call(form, "button1_Click", null, EventArgs.Empty);
			LectionItem item = (LectionItem)Ui.Field<LectionView>(form, "lectionView").Items[0];
			// On failure, the item's messages are joined one per line so the assertion shows why
			// the review failed.
			Assert.True(item.LectionPreBuild2Ok, string.Join("\n", Array.ConvertAll(item.Messages, m => m.Message)));
			return item;
		}

		[Fact]
		public void ReviewReadsTheAudioAttributesAndScriptsWriteMarkers()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			WmaItem wma = Review(directory, "Тема", 12).WmaFile;

			Assert.Equal(12, wma.DurationSeconds);
			Assert.Equal(32000, wma.Bitrate);
			Assert.True(wma.Seekable);
			Assert.Equal("Lecturer", wma.Author);

			// The scripts are written into the temp path, so the source audio is copied there
			// first.
			File.Copy(wma.WmaFilePath, wma.WmaFilePathTemp);
			wma.LectionItem.Times.Add(new TimeItem(0, 3));
			wma.LectionItem.Times.Add(new TimeItem(1, 7));
			wma.EncodeScripts();

			// Each marker becomes a chapter: TimeItem(1, 7) gives start 7.000000 with its first
			// value as the four-digit title 0001.
			Assert.Equal("3.000000,0000\n7.000000,0001\n", Data.Run("ffprobe", "-v error -show_entries chapter=start_time:chapter_tags=title -of csv=p=0 \"" + wma.WmaFilePathTemp + "\""));
			// The whole file is decoded to a null output to check that it still reads after the
			// markers are written.
			Data.Run("ffmpeg", "-nostdin -v error -i \"" + wma.WmaFilePathTemp + "\" -f null -");
		}

		[Fact]
		public void EncodeWritesTheMarkedSpanWithTheTitle()
		{
			string directory = Data.Temp();
			// A 16-second lecture with a 14-second maximum and trimming on should come out near 14
			// seconds.
			Program.LoadSmall(directory, "wma:DurationMax=00:00:14", "wma:DurationMaxTrim=true");
			LectionItem item = Review(directory, "Тема", 16);

			item.WmaFile.Encode();

			Assert.True(item.WmaFile.EncodeSuccess);
			// The probe prints codec, duration and title, one value per line, in that order.
			string[] probe = Data.Run("ffprobe", "-v error -show_entries format=duration:format_tags=title:stream=codec_name -of default=nw=1:nk=1 \"" + item.WmaFile.WmaFilePathTemp + "\"").Split('\n');
			Assert.Equal("wmav2", probe[0]);
			Assert.InRange(double.Parse(probe[1], System.Globalization.CultureInfo.InvariantCulture), 13.9, 14.2);
			Assert.Equal("Блок лекций. 0012. Тема.", probe[2]);
		}
	}
}
