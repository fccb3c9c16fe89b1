using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LectionEncoder2.Tests
{
	/// <summary>
	/// Root's state as Root.Main leaves it, from the files shipped beside the program, with the
	/// settings a test needs written over the shipped ones.
	/// </summary>
	static class Program
	{
		static bool started;

		public static void Load(string directory, params string[] settings)
		{
			XmlDocument document = new XmlDocument();
			document.Load("LectionEncoder2.xml");
			XmlNode applicationSettings = document["configuration"]["applicationSettings"];
			// "section:Name=value" replaces or adds one setting.
			foreach (string setting in settings)
			{
				string[] parts = setting.Split(new char[] { ':', '=' }, 3);
				XmlNode section = applicationSettings[parts[0]];
				XmlElement node = (XmlElement)section.SelectSingleNode(string.Format("setting[@name='{0}']", parts[1]));
				if (node == null)
				{
					node = document.CreateElement("setting");
					node.SetAttribute("name", parts[1]);
					section.AppendChild(node);
				}
				node.SetAttribute("value", parts[2]);
			}
			string path = Path.Combine(directory, "LectionEncoder2.xml");
			document.Save(path);
			Root.ApplicationSettings = new ApplicationSettings(path);
			if (started)
				return;
			Root.DirectoryOcr = Data.Temp();
			using (Image image = Root.LoadImage("PropertyItem.jpg"))
				Root.PropertyTagSoftwareUsed = image.GetPropertyItem(0x131);
			byte[] empty = JpgItem.LoadEmpty(Path.GetFullPath("empty.bmp"));
			typeof(Root).GetField("imageEmpty", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, empty);
			typeof(Root).GetField("imageEmptyMD5Signing", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new MD5Hash(MD5.Create().ComputeHash(empty)));
			Root._7zProcess.StartInfo = new ProcessStartInfo(Path.GetFullPath(Path.Combine(Root.ApplicationSettings.Archiver7zSettings.DirectoryPath, "7zG.exe")));
			started = true;
		}

		/// <summary>
		/// Settings whose limits fit the small lectures that Data makes, with the folders in
		/// directory.
		/// </summary>
		public static void LoadSmall(string directory, params string[] settings)
		{
			List<string> all = new List<string>
			{
				"all:DirectoryWMETemp=" + directory, "all:DirectoryDestination=" + directory, "all:Directory7z=" + directory,
				"all:ReadOnly=false", "ussf:LengthMin=10", "jpg:CountMin=3", "wma:LengthMin=1000",
				"wma:DurationMin=00:00:05", "wma:DurationMax=01:00:00", "uspf:LengthMin=10", "uspf:QuestionMin=1",
			};
			all.AddRange(settings);
			Load(directory, all.ToArray());
		}
	}

	/// <summary>
	/// Lecture files made for a test: audio by ffmpeg, slides drawn here, and the ussf files.
	/// </summary>
	static class Data
	{
		public static string Temp()
		{
			string path = Path.Combine(Path.GetTempPath(), "le2-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		public static string Run(string program, string arguments)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo(program, arguments);
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardError = true;
			using (Process process = Process.Start(startInfo))
			{
				process.ErrorDataReceived += delegate { };
				process.BeginErrorReadLine();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, program + " " + arguments);
				return output;
			}
		}

		public static void Wma(string path, int seconds, string title, string author)
		{
			Run("ffmpeg", string.Format("-nostdin -loglevel error -y -f lavfi -i sine=frequency=440:duration={0} -c:a wmav2 -b:a 32k -metadata title=\"{1}\" -metadata author=\"{2}\" \"{3}\"", seconds, title, author, path));
		}

		/// <summary>
		/// A 768x576 slide with the text in large letters in its lower middle, the part that the
		/// OCR crop keeps.
		/// </summary>
		public static void Slide(string path, string text)
		{
			using (Bitmap bitmap = new Bitmap(768, 576))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				using (Font font = new Font(FontFamily.GenericSansSerif, 40, FontStyle.Bold, GraphicsUnit.Pixel))
				{
					graphics.Clear(Color.White);
					graphics.DrawString(text, font, Brushes.Black, 150, 320);
					for (int i = 0; i < 40; i++)
						graphics.DrawLine(new Pen(Color.FromArgb(i * 6, 80, 255 - i * 6)), 0, i * 7, 767, 280 - i * 7);
				}
				bitmap.Save(path, ImageFormat.Jpeg);
			}
		}

		/// <summary>
		/// Writes folder type+NNNN under menuDirectory with lecture.wma (none when seconds is 0),
		/// slides 001.jpg and on, one every step seconds from step, and its ussf file; returns the
		/// menu line of it.
		/// </summary>
		public static string Lecture(string menuDirectory, string title, string type, int number, int slides, int seconds, string firstSlideText = "Slide 1")
		{
			string name = string.Format("{0}{1:0000}", type, number);
			string directory = Path.Combine(menuDirectory, name);
			Directory.CreateDirectory(directory);
			if (seconds > 0)
				Wma(Path.Combine(directory, "lecture.wma"), seconds, title, "Lecturer");
			StringBuilder ussf = new StringBuilder("lecture.wma\r\n");
			int step = Math.Max(1, seconds / (slides + 1));
			for (int i = 1; i <= slides; i++)
			{
				Slide(Path.Combine(directory, string.Format("{0:000}.jpg", i)), i == 1 ? firstSlideText : "Slide " + i);
				ussf.AppendFormat("{0:000}.jpg|{1:0000}\r\n", i, i * step);
			}
			File.WriteAllText(Path.Combine(directory, name + ".ussf"), ussf.ToString(), Encoding.GetEncoding(1251));
			return string.Format("{0:0000}. {1};{2}/{2}.ussf", number, title, name);
		}

		/// <summary>
		/// Rewrites the ussf file of lecture folder name.
		/// </summary>
		public static void Ussf(string menuDirectory, string name, params string[] lines)
		{
			File.WriteAllLines(Path.Combine(menuDirectory, name, name + ".ussf"), lines, Encoding.GetEncoding(1251));
		}

		/// <summary>
		/// The records of a test file: each question is its text, then its answers, the right
		/// ones marked with a leading '+'.
		/// </summary>
		public static string Questions(params string[][] questions)
		{
			Encoding encoding = Encoding.GetEncoding(1251);
			StringBuilder text = new StringBuilder(string.Format("HEADER {0,5}", questions.Length));
			foreach (string[] question in questions)
			{
				text.AppendFormat("{0:000}{1:000}{2}", encoding.GetByteCount(question[0]), (question.Length - 1) * 10, question[0]);
				for (int i = 1; i < question.Length; i++)
				{
					string answer = question[i].TrimStart('+');
					text.AppendFormat("{0:000}{1}{2}", encoding.GetByteCount(answer), question[i].StartsWith("+") ? 1 : 0, answer);
				}
			}
			return text.ToString();
		}

		/// <summary>
		/// A test file of the text, its bytes shifted down by two as UspfItem expects them.
		/// </summary>
		public static void Uspf(string path, string text)
		{
			byte[] bytes = Encoding.GetEncoding(1251).GetBytes(text);
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] -= 2;
			File.WriteAllBytes(path, bytes);
		}

		public static string Menu(string menuDirectory, params string[] lines)
		{
			string path = Path.Combine(menuDirectory, "menu.ussf");
			File.WriteAllLines(path, lines, Encoding.GetEncoding(1251));
			return path;
		}
	}

	/// <summary>
	/// Drives the windows as a user would: private handlers by reflection, and the message loop
	/// pumped on the test's thread, where message boxes are closed and their texts kept.
	/// </summary>
	static class Ui
	{
		public static readonly List<string> Messages = new List<string>();

		/// <summary>
		/// Closes the open message boxes and keeps their texts; a timer calls it inside their own
		/// message loops.
		/// </summary>
		static void CloseMessageBoxes()
		{
			List<Form> forms = new List<Form>();
			foreach (Form form in Application.OpenForms)
				forms.Add(form);
			foreach (Form form in forms)
			{
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text == null)
					continue;
				Messages.Add((string)text.GetValue(form));
				form.Close();
			}
		}

		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
		}

		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		public static void Pump(Func<bool> done, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate { CloseMessageBoxes(); };
				timer.Start();
				while (!done())
				{
					if (DateTime.Now > end)
						throw new TimeoutException();
					Application.DoEvents();
					Thread.Sleep(20);
				}
			}
		}

		/// <summary>
		/// The main window as Root.Main creates it, shown, with a menu opened through the search
		/// panel's LectionLoad handler.
		/// </summary>
		public static FormMain Open(string type, string menuPath)
		{
			FormMain form = new FormMain();
			form.Show();
			Application.DoEvents();
			Call(form, "panelSearch_LectionLoad", type, menuPath);
			return form;
		}
	}
}
