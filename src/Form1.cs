/*
 * The main window owns the entry form and keeps the job path, the drawing path and the layout
 * name. Menu handlers hand their work to entryForm. Clicks on the drawing's text list or on a
 * drawn line edit the grid through entryForm, and then Recalculate refreshes both the misclose
 * line and the lot drawing. KeyPreview lets KeyDown and KeyUp track whether R or A is held during
 * a text pick.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using WW.Cad.Model.Entities;

namespace MiscloseApp
{
	public class Form1 : Form
	{
		public EntryForm entryForm;
		public LotDisplay lotDisplay;
		/// <summary>
		/// Null until a job is opened or saved; while it is null, Save asks for a file name.
		/// </summary>
		private string jobPath;
		/// <summary>
		/// Empty while no drawing is open; opening a job takes the path stored in that job.
		/// </summary>
		private string dwgPath = "";
		private string layoutName = "";
		/// <summary>
		/// Set in KeyDown and cleared in KeyUp; they are read only when a text is picked.
		/// </summary>
		private bool rKey;
		private bool aKey;

		private System.Windows.Forms.ListBox textList;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newJobToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openJobToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveJobToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openDrawingToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem reportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem lotToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newLotToolStripMenuItem;

		// no registration is held here, so the report masks its figures
		public bool Registered { get; }

		public Form1()
		{
			InitializeComponent();
			// Opens or creates the per-user settings key and closes it at once, so the key exists
			// before the entry form is built.
			Registry.CurrentUser.CreateSubKey(@"Software\Lantevex\LotChecker").Close();
			entryForm = new EntryForm(this);
			// As an owned form, the entry window stays above this one and is closed along with it.
			entryForm.Owner = this;
			entryForm.DataGridSetup();
			entryForm.NewMisclose();
		}

		private void Form1_Shown(object sender, EventArgs e)
		{
			entryForm.Show();
		}

		/// <summary>
		/// The misclose bearing goes through Bearing so it prints in wrapped degrees, minutes and
		/// seconds, for example "90° 00' 00" @ 0.020   Area: 5000.000". Fresh lists are then filled
		/// from the grid, and the display keeps them.
		/// </summary>
		public void Recalculate()
		{
			double bearing = 0;
			double distance = 0;
			double area = 0;
			entryForm.CalculateMisclose(ref bearing, ref distance, ref area);
			Bearing miscloseBearing = new Bearing();
			miscloseBearing.DValue = bearing;
			entryForm.TextBoxSet($"{miscloseBearing.SValue} @ {distance:0.000}   Area: {area:0.000}");

			List<Bearing> bearList = new List<Bearing>();
			List<double> distList = new List<double>();
			List<double> arcList = new List<double>();
			List<double> radList = new List<double>();
			List<bool> arcTypeList = new List<bool>();
			entryForm.GetBearDist(ref bearList, ref distList, ref arcList, ref radList, ref arcTypeList);
			lotDisplay.SetData(bearList, distList, arcList, radList, arcTypeList);
		}

		/// <summary>
		/// Rebuilds the lot names in jobData order.
		/// </summary>
		private void FillLotNames()
		{
			entryForm.ComboClear();
			for (int i = 0; i < entryForm.jobData.Count; i++)
			{
				entryForm.ComboAddItem(entryForm.jobData[i].name);
			}
		}

		private void ListTexts()
		{
			textList.Items.Clear();
			// Lists the TEXT and MTEXT strings of the drawing in file order, re-reading the file
			// each time.
			textList.Items.AddRange(DxfTexts.Read(dwgPath).ToArray());
		}

		private void newJobToolStripMenuItem_Click(object sender, EventArgs e)
		{
			entryForm.Clear();
			entryForm.ComboClear();
			entryForm.NewMisclose();
			lotDisplay.Text = "";
			lotDisplay.SetData(new List<Bearing>(), new List<double>(), new List<double>(), new List<double>(), new List<bool>());
			textList.Items.Clear();
			jobPath = null;
			dwgPath = "";
			layoutName = "";
		}

		/// <summary>
		/// dwgPath is read from the job before LoadFile, which takes it and layoutName by ref. The
		/// first lot is then selected, and texts are listed only if the drawing still exists on
		/// disk.
		/// </summary>
		private void openJobToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDlg = new OpenFileDialog();
			openFileDlg.Filter = "Lot check jobs (*.lcj)|*.lcj|All files (*.*)|*.*";
			if (openFileDlg.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			jobPath = openFileDlg.FileName;
			dwgPath = EntryForm.ReadDWGName(jobPath);
			entryForm.LoadFile(jobPath, ref dwgPath, ref layoutName);
			FillLotNames();
			if (entryForm.ComboItemsCount() > 0)
			{
				entryForm.ComboText(entryForm.ComboSelectItem(0));
			}
			entryForm.newLot = false;
			if (File.Exists(dwgPath))
			{
				ListTexts();
			}
		}

		private void saveJobToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Stores the grid in the job data before writing; cancelling the dialog writes
			// nothing.
			entryForm.SaveDataGrid();
			if (jobPath == null)
			{
				SaveFileDialog saveFileDlg = new SaveFileDialog();
				saveFileDlg.Filter = "Lot check jobs (*.lcj)|*.lcj|All files (*.*)|*.*";
				if (saveFileDlg.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				jobPath = saveFileDlg.FileName;
			}
			entryForm.Save(jobPath, dwgPath, layoutName);
		}

		private void openDrawingToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDlg = new OpenFileDialog();
			openFileDlg.Filter = "DXF drawings (*.dxf)|*.dxf|All files (*.*)|*.*";
			if (openFileDlg.ShowDialog() == DialogResult.OK)
			{
				dwgPath = openFileDlg.FileName;
				ListTexts();
			}
		}

		private void reportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			entryForm.SaveDataGrid();
			// Path.GetFileName passes null through when the job was never saved.
			entryForm.Report(Path.GetFileName(jobPath));
		}

		private void newLotToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Stores the current grid first, so the lot just entered appears among the refreshed
			// names before the grid clears.
			entryForm.SaveDataGrid();
			FillLotNames();
			entryForm.NewMisclose();
		}

		// a picked text goes to the entry window; R or A held sends it to the last line's radius or arc
		private void textList_MouseClick(object sender, MouseEventArgs e)
		{
			// IndexFromPoint returns -1 for a click below the last item.
			int i = textList.IndexFromPoint(e.Location);
			if (i < 0)
			{
				return;
			}
			entryForm.SelectedText(textList.Items[i].ToString(), rKey, aKey);
			Recalculate();
		}

		private void lotDisplay_MouseClick(object sender, MouseEventArgs e)
		{
			int i = lotDisplay.LineAt(e.Location);
			if (i < 0)
			{
				return;
			}
			// A right click flips the sign of the line's radius; any other button turns its
			// bearing through 180.
			if (e.Button == MouseButtons.Right)
			{
				entryForm.ReverseRad(i);
			}
			else
			{
				entryForm.ReverseBear(i);
			}
			Recalculate();
		}

		private void Form1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.R || e.KeyCode == Keys.A)
			{
				// Flags are OR-ed so that both keys can be held at once, and SuppressKeyPress
				// stops the letter reaching the focused control.
				rKey |= e.KeyCode == Keys.R;
				aKey |= e.KeyCode == Keys.A;
				e.SuppressKeyPress = true;
			}
		}

		private void Form1_KeyUp(object sender, KeyEventArgs e)
		{
			// Clears only the flag of the key that was released.
			rKey &= e.KeyCode != Keys.R;
			aKey &= e.KeyCode != Keys.A;
		}

		private void InitializeComponent()
		{
			this.lotDisplay = new LotDisplay();
			this.textList = new System.Windows.Forms.ListBox();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newJobToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openJobToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveJobToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newLotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lotDisplay
			// 
			this.lotDisplay.BackColor = System.Drawing.Color.White;
			this.lotDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lotDisplay.Name = "lotDisplay";
			this.lotDisplay.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lotDisplay_MouseClick);
			// 
			// textList
			// 
			this.textList.Dock = System.Windows.Forms.DockStyle.Right;
			this.textList.IntegralHeight = false;
			this.textList.Name = "textList";
			this.textList.Size = new System.Drawing.Size(250, 600);
			this.textList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.textList_MouseClick);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.lotToolStripMenuItem});
			this.menuStrip1.Name = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.newJobToolStripMenuItem,
			this.openJobToolStripMenuItem,
			this.saveJobToolStripMenuItem,
			this.openDrawingToolStripMenuItem,
			this.reportToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// newJobToolStripMenuItem
			// 
			this.newJobToolStripMenuItem.Name = "newJobToolStripMenuItem";
			this.newJobToolStripMenuItem.Text = "&New job";
			this.newJobToolStripMenuItem.Click += new System.EventHandler(this.newJobToolStripMenuItem_Click);
			// 
			// openJobToolStripMenuItem
			// 
			this.openJobToolStripMenuItem.Name = "openJobToolStripMenuItem";
			this.openJobToolStripMenuItem.Text = "&Open job...";
			this.openJobToolStripMenuItem.Click += new System.EventHandler(this.openJobToolStripMenuItem_Click);
			// 
			// saveJobToolStripMenuItem
			// 
			this.saveJobToolStripMenuItem.Name = "saveJobToolStripMenuItem";
			this.saveJobToolStripMenuItem.Text = "&Save job...";
			this.saveJobToolStripMenuItem.Click += new System.EventHandler(this.saveJobToolStripMenuItem_Click);
			// 
			// openDrawingToolStripMenuItem
			// 
			this.openDrawingToolStripMenuItem.Name = "openDrawingToolStripMenuItem";
			this.openDrawingToolStripMenuItem.Text = "Open &drawing...";
			this.openDrawingToolStripMenuItem.Click += new System.EventHandler(this.openDrawingToolStripMenuItem_Click);
			// 
			// reportToolStripMenuItem
			// 
			this.reportToolStripMenuItem.Name = "reportToolStripMenuItem";
			this.reportToolStripMenuItem.Text = "&Report...";
			this.reportToolStripMenuItem.Click += new System.EventHandler(this.reportToolStripMenuItem_Click);
			// 
			// lotToolStripMenuItem
			// 
			this.lotToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.newLotToolStripMenuItem});
			this.lotToolStripMenuItem.Name = "lotToolStripMenuItem";
			this.lotToolStripMenuItem.Text = "&Lot";
			// 
			// newLotToolStripMenuItem
			// 
			this.newLotToolStripMenuItem.Name = "newLotToolStripMenuItem";
			this.newLotToolStripMenuItem.Text = "New &lot";
			this.newLotToolStripMenuItem.Click += new System.EventHandler(this.newLotToolStripMenuItem_Click);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(1000, 650);
			this.Controls.Add(this.lotDisplay);
			this.Controls.Add(this.textList);
			this.Controls.Add(this.menuStrip1);
			this.KeyPreview = true;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "Form1";
			this.Text = "Misclose";
			this.Shown += new System.EventHandler(this.Form1_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
