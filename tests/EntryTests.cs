/*
 * These UI tests drive Form1 and its entry form directly, without a message loop of real input.
 * The helpers pick texts, find controls by name, click menu items and raise protected input
 * handlers. Tests run one at a time, because one of them deletes the per-user settings key that
 * every form opens.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using MiscloseApp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiscloseApp.Tests
{
	public class EntryTests
	{
		/// <summary>
		/// The lot name, then bearing and distance pairs of a 50 by 100 rectangle whose last side
		/// is 50.02, leaving a misclose of 0.020 at 90 and a chord area of 5000.
		/// </summary>
		internal static readonly string[] Lot7 = { "LOT 7", "0%%d00'00\"", "100", "90", "50", "180", "100", "270", "50.02" };
		/// <summary>
		/// A closed 10 by 10 square, with bearings given as single numbers.
		/// </summary>
		internal static readonly string[] Lot8 = { "LOT 8", "0", "10", "90", "10", "180", "10", "270", "10" };

		internal static Form1 Start()
		{
			Form1 form = new Form1();
			form.Show();
			// Lets Shown fire, so the entry form is shown.
			Application.DoEvents();
			return form;
		}

		// what a click on the drawing's text list does
		internal static void Pick(Form1 form, params string[] texts)
		{
			foreach (string text in texts)
			{
				form.entryForm.SelectedText(text, false, false);
				form.Recalculate();
			}
		}

		internal static T Find<T>(Control parent, string name) where T : Control
		{
			// Searches all descendants and takes the first match.
			return (T)parent.Controls.Find(name, true)[0];
		}

		internal static void Menu(Form1 form, string item)
		{
			// Flattens every menu's drop-down items and clicks the one with the given name.
			form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(menu => menu.DropDownItems.Cast<ToolStripItem>()).First(menuItem => menuItem.Name == item).PerformClick();
		}

		static void Raise(Control control, string handler, object args)
		{
			// Calls the protected On method by reflection, so the attached handlers run as they
			// would for real input.
			typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
		}

		[Fact]
		public void PickedTextsFillTheLotAndClickedLinesReverse()
		{
			Form1 form = Start();
			Pick(form, Lot7);
			Assert.Equal("LOT 7", Find<ComboBox>(form.entryForm, "lotComboBox1").Text);
			Assert.Equal("90° 00' 00\" @ 0.020   Area: 5000.000", Find<TextBox>(form.entryForm, "textBox1").Text);

			DataGridView grid = Find<DataGridView>(form.entryForm, "myDataGrid1");
			// With A and then R held, both values go to the last row, the 270 line.
			form.entryForm.SelectedText("31.416", false, true);
			form.entryForm.SelectedText("20", true, false);
			Assert.Equal("31.416", grid.Rows[3].Cells["Arc"].Value);
			Assert.Equal("20", grid.Rows[3].Cells["Radius"].Value);
			form.Recalculate();
			// Arc and radius picks add no rows.
			Assert.Equal(4, grid.Rows.Cast<DataGridViewRow>().Count(row => !row.IsNewRow));

			// the lot is taller than wide: line 2 runs along the display's top margin, line 4 along its bottom
			LotDisplay display = form.lotDisplay;
			// The right click hits the fourth line (index 3) and flips its radius; the left click
			// then turns the second line to 270. The end lands at east -100.02, so the misclose
			// reads 100.020 at 90.
			Raise(display, "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, display.Width / 2, display.Height - 20, 0));
			Assert.Equal("-20", grid.Rows[3].Cells["Radius"].Value);
			Raise(display, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, display.Width / 2, 20, 0));
			Assert.Equal("270° 00' 00\"", grid.Rows[1].Cells["Bearing"].Value);
			Assert.StartsWith("90° 00' 00\" @ 100.020", Find<TextBox>(form.entryForm, "textBox1").Text);
			form.Close();
		}

		[Fact]
		public void LotsAreSwitchedRenamedAndDeleted()
		{
			Form1 form = Start();
			Pick(form, Lot7);
			// Stores Lot 7 and starts an empty lot.
			Menu(form, "newLotToolStripMenuItem");
			Pick(form, Lot8);
			Menu(form, "newLotToolStripMenuItem");
			ComboBox combo = Find<ComboBox>(form.entryForm, "lotComboBox1");
			Assert.Equal(new[] { "LOT 7", "LOT 8" }, combo.Items.Cast<string>());

			// Selecting a stored lot is expected to reload its misclose and its display title.
			combo.SelectedIndex = 0;
			Assert.Equal("90° 00' 00\" @ 0.020   Area: 5000.000", Find<TextBox>(form.entryForm, "textBox1").Text);
			Assert.Equal("LOT 7", form.lotDisplay.Text);

			// A key down, the edited text and a key up on the combo are expected to rename the
			// selected lot.
			Raise(combo, "OnKeyDown", new KeyEventArgs(Keys.A));
			combo.Text = "LOT 7A";
			Raise(combo, "OnKeyUp", new KeyEventArgs(Keys.A));
			Assert.Equal("LOT 7A", combo.Text);
			Assert.Equal(new[] { "LOT 7A", "LOT 8" }, form.entryForm.jobData.Select(lot => lot.name).OrderBy(name => name));

			combo.Text = "LOT 8";
			// Removes the lot whose name is in the combo.
			Find<Button>(form.entryForm, "Delete").PerformClick();
			Assert.Equal(new[] { "LOT 7A" }, form.entryForm.jobData.Select(lot => lot.name));

			combo.SelectedIndex = 0;
			// A '.' key press on the selected lot is expected to leave no lots.
			Raise(combo, "OnKeyPress", new KeyPressEventArgs('.'));
			Assert.Empty(form.entryForm.jobData);
			form.Close();
		}

		[Fact]
		public void EntryWindowRemembersItsPlaceAndSize()
		{
			// Removing the key makes the default place (20, 60) apply; the next form must restore
			// the moved place and the width.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\Lantevex\LotChecker", false);
			Form1 form = Start();
			Assert.Equal(new Point(20, 60), form.entryForm.Location);
			form.entryForm.Location = new Point(300, 400);
			form.entryForm.Size = new Size(500, 300);
			form.Close();

			form = Start();
			Assert.Equal(new Point(300, 400), form.entryForm.Location);
			Assert.Equal(500, form.entryForm.Width);
			form.Close();
		}
	}
}
