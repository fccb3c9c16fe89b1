/*
 * Tests of ApplicationSettings read from a hand-written file. Parse fills each section with a mix
 * of good, bad and missing values and inserts the given wma content. This lets each test change
 * only the audio part, and the asserts show which values are taken and which fall back to
 * defaults.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class SettingsTests
	{
		static ApplicationSettings Parse(string wma)
		{
			string path = Path.Combine(Data.Temp(), "settings.xml");
			// ThreadCount is not a number, one setting has no name, EncodingCatch is no code page,
			// Signature has two bytes, and ThumbnailSize has a single number.
			File.WriteAllText(path, @"<configuration><applicationSettings>
				<all>
					<setting name=""ThreadPriority"" value=""Highest"" />
					<setting name=""ThreadCount"" value=""two"" />
					<setting value=""3"" />
					<setting name=""EncodingOut"" value=""866"" />
					<setting name=""ReadOnly"" value=""False"" />
				</all>
				<ussf><setting name=""EncodingCatch"" value=""99999"" /></ussf>
				<jpg>
					<setting name=""Signature"" value=""FF,D8"" />
					<setting name=""OriginalSize"" value=""800, 600"" />
					<setting name=""ThumbnailSize"" value=""100"" />
					<setting name=""Compression"" value=""70"" />
				</jpg>
				<wma>" + wma + @"</wma>
				<uspf><setting name=""AnswerOneStrong"" value=""true"" /></uspf>
				<archiver7z><setting name=""DirectoryPath"" value=""/opt/7-Zip"" /></archiver7z>
			</applicationSettings></configuration>");
			return new ApplicationSettings(path);
		}

		[Fact]
		public void SettingsKeepTheirDefaultsWhereAValueIsMissingOrBad()
		{
			// The audio part gives a minimum duration, exactly one profile and index 0 into the
			// profiles.
			ApplicationSettings settings = Parse(@"<setting name=""DurationMin"" value=""00:10:00"" /><profile name=""a"" description=""b"" /><setting name=""ProfileIndex"" value=""0"" />");

			Assert.Equal(ThreadPriority.Highest, settings.AllSettings.ThreadPriority);
			// The value "two" cannot be read, so ThreadCount stays at 1.
			Assert.Equal(1, settings.AllSettings.ThreadCount);
			Assert.Equal(866, settings.AllSettings.EncodingOut.CodePage);
			Assert.False(settings.AllSettings.ReadOnly);
			Assert.Equal(1251, settings.UssfSettings.EncodingTry.CodePage);
			// Code page 99999 is refused, and EncodingCatch keeps 1200.
			Assert.Equal(1200, settings.UssfSettings.EncodingCatch.CodePage);
			// The two given bytes are refused, and the four-byte default is kept.
			Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 }, settings.JpgSettings.Signature);
			Assert.Equal(new Size(800, 600), settings.JpgSettings.OriginalSize);
			// A single number is not a size, so the thumbnail keeps 384x288.
			Assert.Equal(new Size(384, 288), settings.JpgSettings.ThumbnailSize);
			Assert.Equal(70L, settings.JpgSettings.Compression);
			Assert.Equal(70, settings.JpgSettings.CountMin);
			Assert.Equal(TimeSpan.FromMinutes(10), settings.WmaSettings.DurationMin);
			Assert.Equal(new TimeSpan(1, 35, 0), settings.WmaSettings.DurationMax);
			Assert.Equal(0, settings.ProfileIndex);
			Assert.Single(settings.WmaSettings.Profiles);
			Assert.True(settings.UspfSettings.AnswerOneStrong);
			Assert.Equal(10, settings.UspfSettings.QuestionMin);
			Assert.True(settings.Archiver7zSettings.DirectoryFlag);
			Assert.Equal("/opt/7-Zip", settings.Archiver7zSettings.DirectoryPath);
		}

		[Fact]
		public void AudioSettingsWithoutAProfileAreRefused()
		{
			// Without a profile element in the audio part, the constructor is expected to throw.
			EncoderException exception = Assert.Throws<EncoderException>(() => Parse(@"<setting name=""ProfileIndex"" value=""0"" />"));

			Assert.Equal("Нет аудио профиля.", exception.Message);
		}
	}
}
