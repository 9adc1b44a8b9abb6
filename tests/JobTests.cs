/*
 * End-to-end job tests. A UI timer answers file dialogs and closes message boxes while the menu
 * handlers wait in them. The first test opens a drawing, saves two lots, clears the job, reopens
 * it and checks the extracted report text. The second counts error messages for a locked save and
 * for a job file holding a type outside the binder's list.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using MiscloseApp;
using PdfSharp.Fonts;
using Xunit;

namespace MiscloseApp.Tests
{
	[Serializable]
	public class NotALot
	{
		/// <summary>
		/// Set only if a NotALot finishes deserializing.
		/// </summary>
		public static bool Made;

		[OnDeserialized]
		void Deserialized(StreamingContext context)
		{
			Made = true;
		}
	}

	public class JobTests
	{
		/// <summary>
		/// Shared count of closed message boxes; tests compare it before and after an action.
		/// </summary>
		static int messages;

		static JobTests()
		{
			// Program.Main never runs under the test host, so the resolver is set here.
			GlobalFontSettings.FontResolver = new FontResolver();
		}

		// answers Mono's file dialogs with path and closes message boxes, as a user would
		static Timer AnswerDialogs(string path)
		{
			// A Forms timer ticks on the UI thread, so it still runs inside a modal dialog's loop.
			// File dialogs are spotted by their Save or Open button, and the path goes into their
			// editable combo.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += (sender, e) =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				{
					Control[] controls = form.Controls.Cast<Control>().ToArray();
					Button answer = controls.OfType<Button>().FirstOrDefault(button => button.Text == "Save" || button.Text == "Open");
					if (answer != null)
					{
						controls.OfType<ComboBox>().First(combo => combo.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
						answer.PerformClick();
					}
					else if (form.GetType().Name == "MessageBoxForm")
					{
						messages++;
						form.Close();
					}
				}
			};
			timer.Start();
			return timer;
		}

		static void MenuWithDialog(Form1 form, string item, string path)
		{
			// Disposing the timer after the menu call returns stops its ticks.
			using (AnswerDialogs(path))
			{
				EntryTests.Menu(form, item);
			}
		}

		[Fact]
		public void JobIsSavedReopenedAndReported()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			string drawing = Path.Combine(folder, "plan.dxf");
			// Code and value line pairs: only the two code-1 values under TEXT and MTEXT are
			// listed, and the one under LINE is ignored.
			File.WriteAllText(drawing, "0\nSECTION\n2\nENTITIES\n0\nTEXT\n8\n0\n1\nLOT 9\n0\nMTEXT\n1\n45%%d30'\n0\nLINE\n1\nnot a text\n0\nENDSEC\n0\nEOF\n");

			Form1 form = EntryTests.Start();
			ListBox texts = EntryTests.Find<ListBox>(form, "textList");
			MenuWithDialog(form, "openDrawingToolStripMenuItem", drawing);
			Assert.Equal(new[] { "LOT 9", "45%%d30'" }, texts.Items.Cast<string>());

			EntryTests.Pick(form, EntryTests.Lot7);
			form.entryForm.SelectedText("31.416", false, true);
			form.entryForm.SelectedText("20", true, false);
			EntryTests.Menu(form, "newLotToolStripMenuItem");
			EntryTests.Pick(form, EntryTests.Lot8);
			MenuWithDialog(form, "saveJobToolStripMenuItem", Path.Combine(folder, "job.lcj"));

			EntryTests.Menu(form, "newJobToolStripMenuItem");
			Assert.Equal(0, form.entryForm.ComboItemsCount());
			Assert.Empty(texts.Items);

			MenuWithDialog(form, "openJobToolStripMenuItem", Path.Combine(folder, "job.lcj"));
			Assert.Equal(2, form.entryForm.ComboItemsCount());
			// The reopened job brings back its drawing, so the two texts are listed again.
			Assert.Equal(2, texts.Items.Count);
			Assert.StartsWith("90° 00' 00\" @ 0.020   Area: 5", EntryTests.Find<TextBox>(form.entryForm, "textBox1").Text);
			// The radius was picked only onto the fourth line; the others read back as zero.
			Assert.Equal(new[] { 0, 0, 0, 20.0 }, form.entryForm.jobData.First(lot => lot.name == "LOT 7").radList);

			string report = Path.Combine(folder, "report.pdf");
			MenuWithDialog(form, "reportToolStripMenuItem", report);
			// pdftotext with -layout keeps the columns on one line for the regexes below.
			Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"-layout {report} -") { UseShellExecute = false, RedirectStandardOutput = true });
			string text = pdftotext.StandardOutput.ReadToEnd();
			Assert.Contains("Summary for job.lcj", text);
			Assert.Matches("LOT 7 +90° 00' 00\" +#+m²", text);
			Assert.Matches("LOT 8 +0° 00' 00\" +#+m²", text);
			Assert.Contains("Closure ratio = 1 in #####", text);
			Assert.Contains("Closure of LOT 7 in job.lcj", text);
			Assert.Matches("Radius: 20.000 +Arc Distance: 31.416", text);
			Assert.Contains("Closure of LOT 8 in job.lcj", text);
			form.Close();
		}

		[Fact]
		public void FailedSavesAreShownAndJobFilesHoldOnlyLots()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lcj");
			Form1 form = EntryTests.Start();
			EntryTests.Pick(form, EntryTests.Lot8);
			MenuWithDialog(form, "saveJobToolStripMenuItem", path);
			int shown = messages;
			// FileShare.None holds the file, so the second save fails and must show exactly one
			// message.
			using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				MenuWithDialog(form, "saveJobToolStripMenuItem", path);
			}
			Assert.Equal(shown + 1, messages);

			using (Stream stream = File.Create(path))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				// An int followed by a NotALot; opening this file must show a message without
				// building the object.
				formatter.Serialize(stream, 3);
				formatter.Serialize(stream, new NotALot());
			}
			MenuWithDialog(form, "openJobToolStripMenuItem", path);
			Assert.False(NotALot.Made);
			Assert.Equal(shown + 2, messages);
			form.Close();
		}
	}
}
