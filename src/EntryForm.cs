/*
 * Runs the lot-entry window of a survey closure tool: a combo box of lot names, a grid of bearing,
 * distance, arc and radius rows, and a text box showing the closing error and area. The list
 * jobData holds one LotData per lot. SaveDataGrid or CalculateMisclose copies the grid into it,
 * GetData reads a lot back when it is selected, and the combo box handlers rename or remove
 * entries. SaveFile and LoadFile store jobData with BinaryFormatter as a versioned sequence of
 * objects whose order both methods must keep, and Report renders it as a PDF. Window position,
 * window size, units and tolerance come from a per-user registry key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using WW.Cad.Drawing;
using System.Drawing;
using WW.Cad.Base;
using WW.Cad.Model.Tables;
using WW.Cad.Model.Entities;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using PdfSharp;

namespace MiscloseApp
{
	/// <summary>
	/// Form that owns the lot data for one job and relays calls between the main form and the grid
	/// and combo controls.
	/// </summary>
	public class EntryForm : Form
	{
		/// <summary>
		/// Set by NewMisclose; while true, the next SelectedText call names the lot in the combo
		/// box instead of filling the grid.
		/// </summary>
		public bool newLot;
		public Form1 form1;
		/// <summary>
		/// One entry per lot, matched by name; lookups stop at the first entry whose name matches.
		/// </summary>
		public List<LotData> jobData = new List<LotData>();
		/// <summary>
		/// Combo text captured on KeyDown, so KeyUp can find the lot under the name it had before
		/// the keystroke.
		/// </summary>
		private string oldName;
		private string newName;

		private System.ComponentModel.IContainer components = null;
		private LotComboBox lotComboBox1;
		private MyDataGrid myDataGrid1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button Delete;


		/// <summary>
		/// Restores the saved window placement before any handlers are attached, so restoring it
		/// does not write the same values back to the registry.
		/// </summary>
		public EntryForm(Form1 form)
		{
			InitializeComponent();

			form1 = form;

			// OpenSubKey does not create the key; if it is absent, the designer size and default
			// placement are kept and nothing is restored.
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\Lantevex\LotChecker", true);
			if (regKey != null)
			{
				// The casts to int work because the Move and SizeChanged handlers store these
				// values as integers.
				int EntryX = (int)regKey.GetValue("EntryX", 0);
				int EntryY = (int)regKey.GetValue("EntryY", 0);
				this.StartPosition = FormStartPosition.Manual;
				int width = (int)regKey.GetValue("EntryWidth", 400);
				int height = (int)regKey.GetValue("EntryHeight", 350);
				this.Size = new Size(width, height);
				this.Location = new Point(EntryX, EntryY);
				// A stored position of (0,0) means none was saved, so the window is placed 20
				// pixels right of and 60 pixels below the main form.
				if (EntryX == 0 && EntryY == 0)
				{
					this.Location = new Point(form.Location.X + 20, form.Location.Y + 60);
				}
			}
			this.SizeChanged += new System.EventHandler(EntryForm_SizeChanged);
			this.Move += new System.EventHandler(EntryForm_Move);
			// Growing the height by one after the handlers are attached raises a resize, so
			// OnResize lays out the controls for the restored size and the size handler records
			// it.
			this.Height++;
			Invalidate();

		}

		/// <summary>
		/// Persists the window size on every change so the next EntryForm opens at the same size.
		/// </summary>
		private void EntryForm_SizeChanged(System.Object sender, System.EventArgs e)
		{
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\Lantevex\LotChecker", true);
			if (regKey != null)
			{
				regKey.SetValue("EntryWidth", Width);
				regKey.SetValue("EntryHeight", Height);
				regKey.Close();
			}
		}

		/// <summary>
		/// Persists the window position on every move; it is read back by the constructor.
		/// </summary>
		private void EntryForm_Move(System.Object sender, System.EventArgs e)
		{
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\Lantevex\LotChecker", true);
			if (regKey != null)
			{
				regKey.SetValue("EntryX", Location.X);
				regKey.SetValue("EntryY", Location.Y);
				regKey.Close();
			}
		}

		public int ComboItemsCount()
		{
			return (lotComboBox1.Items.Count);
		}

		public void ComboAddItem(string name)
		{
			lotComboBox1.Items.Add(name);
		}

		public void ComboClear()
		{
			lotComboBox1.Items.Clear();
			lotComboBox1.ResetText();
		}

		/// <summary>
		/// Throws if sel is outside the current item range.
		/// </summary>
		public string ComboSelectItem(int sel)
		{
			return (lotComboBox1.Items[sel].ToString());
		}

		public void ComboText(string str)
		{
			lotComboBox1.Text = str;
		}

		public void DataGridSetup()
		{
			myDataGrid1.SetUp(form1);
		}

		public void DataGridChangeToName(string lotName, List<Bearing> bearList, List<double> distList, List<double> arcList, List<double> radList, List<bool> arcTypeList)
		{
			myDataGrid1.ChangeToName(lotName, bearList, distList, arcList, radList, arcTypeList);
		}

		public void TextBoxSet(string str)
		{
			textBox1.Text = str;
		}

		/// <summary>
		/// Starts entry of a new lot: clears the grid, combo and status text and arms newLot so the
		/// next picked text becomes the lot name.
		/// </summary>
		public void NewMisclose()
		{
			newLot = true;
			if (myDataGrid1 != null)
			{
				myDataGrid1.NewMisclose();
			}
			if (lotComboBox1 != null)
			{
				lotComboBox1.NewMisclose();
			}
			textBox1.Text = "";
		}

		/// <summary>
		/// Replaces the list, so any lists already handed out by GetData stay with the caller.
		/// </summary>
		public void Clear()
		{
			jobData = new List<LotData>();
			Invalidate();
		}

		/// <summary>
		/// Removes only the first lot with this name and leaves the combo items unchanged.
		/// </summary>
		public void deleteName(string name)
		{
			for (int i = 0; i < jobData.Count; i++)
			{
				if (jobData[i].name == name)
				{
					jobData.RemoveAt(i);
					return;
				}
			}
			return;
		}

		/// <summary>
		/// Copies the grid into jobData under the combo text, so that switching lots keeps the
		/// edits already made.
		/// </summary>
		public void SaveDataGrid()
		{
			if (myDataGrid1 == null)
			{
				return;
			}

			LotData tmp = new LotData();

			tmp.bearList = new List<Bearing>();
			tmp.distList = new List<System.Double>();
			tmp.arcList = new List<System.Double>();
			tmp.radList = new List<System.Double>();
			tmp.arcTypeList = new List<bool>();

			tmp.name = lotComboBox1.Text;
			myDataGrid1.GetBearDist(ref tmp.bearList, ref tmp.distList, ref tmp.arcList, ref tmp.radList, ref tmp.arcTypeList);
			// A grid with no bearing rows is not stored, so an untouched lot never creates an
			// entry.
			if (tmp.bearList.Count == 0)
			{
				return;
			}
			tmp.Format();
			// Any existing lot of the same name is replaced, and the new entry is appended, so an
			// edited lot moves to the end of jobData.
			for (int i = 0; i < jobData.Count; i++)
			{
				if (jobData[i].name == tmp.name)
				{
					jobData.RemoveAt(i);
					break;
				}
			}
			jobData.Add(tmp);
		}

		/// <summary>
		/// The grid computes the closing bearing and distance, and LotData.calc_area supplies the
		/// area. The outputs are left unchanged when the grid does not exist.
		/// </summary>
		public void CalculateMisclose(ref double miscloseBear, ref double miscloseDist, ref double miscloseArea)
		{

			if (myDataGrid1 == null)
			{
				return;
			}

			myDataGrid1.CalculateMisclose(ref miscloseBear, ref miscloseDist);

			LotData tmp = new LotData();
			tmp.bearList = new List<Bearing>();
			tmp.distList = new List<System.Double>();
			tmp.arcList = new List<System.Double>();
			tmp.radList = new List<System.Double>();
			tmp.arcTypeList = new List<bool>();

			tmp.name = lotComboBox1.Text;
			// Unlike SaveDataGrid, this stores the lot even when the grid is empty, replacing any
			// entry with the same name.
			myDataGrid1.GetBearDist(ref tmp.bearList, ref tmp.distList, ref tmp.arcList, ref tmp.radList, ref tmp.arcTypeList);
			tmp.Format();
			miscloseArea = tmp.calc_area();
			for (int i = 0; i < jobData.Count; i++)
			{
				if (jobData[i].name == tmp.name)
				{
					jobData.RemoveAt(i);
					break;
				}
			}
			jobData.Add(tmp);

			return;
		}

		/// <summary>
		/// Writes version 3 of the lot file: version, drawing path, lot count, then per lot name,
		/// bearings, distances, misclose bearing, misclose distance, arcs, radii and arc types,
		/// then the layout name. LoadFile reads fields in exactly this order, so any change here
		/// must be matched there.
		/// </summary>
		public void SaveFile(string filePath, string dwgPath, string layoutName)
		{
			try
			{

				// Lots whose names are empty or only whitespace are dropped before the count is
				// written; i-- re-checks the entry that shifted into the removed slot.
				for (int i = 0; i < jobData.Count; i++)
				{
					LotData tmp = jobData[i];
					tmp.name = tmp.name.Trim();
					if (tmp.name.Length == 0)
					{
						jobData.RemoveAt(i);
						i--;
					}
				}
				// A null path still drops the unnamed lots but writes nothing.
				if (filePath == null)
				{
					return;
				}
				using (System.IO.Stream fileStream = File.Open(filePath, FileMode.Create))
				{

					BinaryFormatter formatter = new BinaryFormatter();
					int saveFileFormat = 3;
					formatter.Serialize(fileStream, saveFileFormat);

					// saveFileFormat is always 3 here, so the drawing path is always written.
					if (saveFileFormat == 3)
					{
						formatter.Serialize(fileStream, dwgPath);
					}
					formatter.Serialize(fileStream, jobData.Count);

					for (int i = 0; i < jobData.Count; i++)
					{
						LotData newData = jobData[i];
						formatter.Serialize(fileStream, newData.name);
						Trace.WriteLine(newData.name);
						formatter.Serialize(fileStream, newData.bearList);
						formatter.Serialize(fileStream, newData.distList);
						formatter.Serialize(fileStream, newData.miscloseBearing);
						formatter.Serialize(fileStream, newData.miscloseDist);

						// Missing arc, radius or type lists are written as empty lists, so the
						// reader always finds three lists after the two misclose values.
						if (newData.arcList == null)
						{
							newData.arcList = new List<double>();
						}
						formatter.Serialize(fileStream, newData.arcList);
						if (newData.radList == null)
						{
							newData.radList = new List<double>();
						}
						formatter.Serialize(fileStream, newData.radList);
						if (newData.arcTypeList == null)
						{
							newData.arcTypeList = new List<bool>();
						}
						for (int j = 0; j < newData.radList.Count; j++)
						{
							Trace.WriteLine(newData.radList[j].ToString());
						}
						// set arctype list for any curves
						for (int j = 0; j < newData.radList.Count; j++)
						{
							//this should ensure that all arctypes for curves are true
							if (newData.arcTypeList.Count < newData.radList.Count)
							{
								// One false is appended per pass while the type list is shorter,
								// so it ends with at least as many entries as the radius list.
								newData.arcTypeList.Add(false);
							}

							// A row counts as a curve when both its arc and radius exceed 0.001 in
							// magnitude. For example, arc 12.5 with radius 40 sets true, while arc
							// 0 with radius 40 keeps the existing value.
							if ((Math.Abs(newData.arcList[j]) > .001) && (Math.Abs(newData.radList[j]) > .001))
							{
								newData.arcTypeList[j] = true;
							}
						}

						formatter.Serialize(fileStream, newData.arcTypeList);
					}
					formatter.Serialize(fileStream, layoutName);
				}
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				System.Windows.Forms.MessageBox.Show("Error saving lotcheck file: " + ex.Message);
			}
		}

		/// <summary>
		/// Reads only the version number and drawing path from the head of a lot file. It returns
		/// an empty string for an empty file, an unreadable file, or a head that does not
		/// deserialize to an int and a string.
		/// </summary>
		public static string ReadDWGName(string filePath)
		{

			string realDwgPath = "";

			try
			{
				using (System.IO.Stream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
				{
					if (fileStream.Length > 0)
					{
						BinaryFormatter formatter = new BinaryFormatter();
						formatter.Binder = new LotFileBinder();
						try
						{
							int saveType = (int)formatter.Deserialize(fileStream);
							realDwgPath = (String)formatter.Deserialize(fileStream);
						}
						catch (System.Runtime.Serialization.SerializationException)
						{
							realDwgPath = "";
						}
						catch (InvalidCastException)
						{
							realDwgPath = "";
						}
					}
				}
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { }
			return (realDwgPath);
		}

		/// <summary>
		/// Rebuilds jobData from a lot file written in version 1, 2 or 3. jobData is cleared first,
		/// so lots read before a failure stay loaded. dwgPath must not be null, because its length
		/// is read.
		/// </summary>
		public void LoadFile(string filePath, ref string dwgPath, ref string layoutName)
		{
			jobData.Clear();
			try
			{

				using (System.IO.Stream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
				{
					if (fileStream.Length > 0)
					{
						BinaryFormatter formatter = new BinaryFormatter();
						formatter.Binder = new LotFileBinder();

						try
						{
							// A path string is read straight after the version for every version
							// number.
							int saveType = (int)formatter.Deserialize(fileStream);
							String loadedDwgPath = (String)formatter.Deserialize(fileStream);
							// The stored drawing path is used only when the caller passed an empty
							// one and the file's path is non-empty.
							if ((dwgPath.Length == 0) && (loadedDwgPath.Length > 0))
							{
								dwgPath = loadedDwgPath;
							}

							// go ahead and try to read everything.
							int count = (int)formatter.Deserialize(fileStream);
							// Version 1 lots carry no arc, radius or type lists, so those stay as
							// LotData's defaults.
							if (saveType == 1)
							{
								for (int i = 0; i < count; i++)
								{
									LotData tmp = new LotData();
									tmp.name = (String)formatter.Deserialize(fileStream);
									tmp.bearList = (List<Bearing>)formatter.Deserialize(fileStream);
									tmp.distList = (List<double>)formatter.Deserialize(fileStream);
									tmp.miscloseBearing = (double)formatter.Deserialize(fileStream);
									tmp.miscloseDist = (double)formatter.Deserialize(fileStream);
									jobData.Add(tmp);
								}
							}
							if (saveType >= 2)
							{
								for (int i = 0; i < count; i++)
								{
									LotData tmp = new LotData();
									tmp.name = (String)formatter.Deserialize(fileStream);
									Trace.WriteLine("reading data");
									Trace.WriteLine(tmp.name);
									tmp.bearList = (List<Bearing>)formatter.Deserialize(fileStream);
									tmp.distList = (List<double>)formatter.Deserialize(fileStream);
									tmp.miscloseBearing = (double)formatter.Deserialize(fileStream);
									tmp.miscloseDist = (double)formatter.Deserialize(fileStream);
									tmp.arcList = (List<double>)formatter.Deserialize(fileStream);
									tmp.radList = (List<double>)formatter.Deserialize(fileStream);
									// debugging
									for (int j = 0; j < tmp.radList.Count; j++)
									{
										Trace.WriteLine(tmp.radList[j].ToString());
									}

									tmp.arcTypeList = (List<bool>)formatter.Deserialize(fileStream);
									//need this or the data is broken
									while (tmp.arcTypeList.Count < tmp.bearList.Count)
									{
										// Padding to the bearing count gives every row a type
										// flag.
										tmp.arcTypeList.Add(false);
									}

									//make sure arcType is set for all curves
									for (int j = 0; j < tmp.arcTypeList.Count; j++)
									{
										if ((Math.Abs(tmp.arcList[j]) > .001) && (Math.Abs(tmp.radList[j]) > .001))
										{
											tmp.arcTypeList[j] = true;
										}
									}

									jobData.Add(tmp);
								}
								// Layout name is reset for versions 2 and up and read only for
								// version 3. For a version 1 file, the caller's value is left as
								// it was.
								layoutName = "";
								if (saveType == 3)
								{
									layoutName = (String)formatter.Deserialize(fileStream);
								}

							}
						}

						catch (System.Runtime.Serialization.SerializationException)
						{
							System.Windows.Forms.MessageBox.Show("SerializationException when reading lotcheck file");
						}
						catch (InvalidCastException)
						{
							System.Windows.Forms.MessageBox.Show("InvalidCastException when reading lotcheck file");
						}
					}
				}
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				System.Windows.Forms.MessageBox.Show("Error reading lotcheck file: " + ex.Message);
			}
		}

		/// <summary>
		/// Thin wrapper kept for callers; it behaves exactly as SaveFile.
		/// </summary>
		public void Save(string fileName, string dwgName, string layoutName)
		{
			SaveFile(fileName, dwgName, layoutName);
		}

		/// <summary>
		/// Routes text picked elsewhere in the program: the first pick after NewMisclose names the
		/// lot, and later picks go to the grid with the rKey and aKey flags.
		/// </summary>
		public void SelectedText(string str, bool rKey, bool aKey)
		{
			if (newLot)
			{
				if (lotComboBox1 != null)
				{
					lotComboBox1.SetSelectedText(str);
					newLot = false;
				}
			}
			else
			{
				if (myDataGrid1 != null)
				{
					myDataGrid1.SelectedText(str, rKey, aKey);
				}
			}
		}

		/// <summary>
		/// Hands back the stored list objects themselves, so edits by the caller change jobData. If
		/// no lot matches, the ref arguments keep their incoming values.
		/// </summary>
		public void GetData(string lotName, ref List<Bearing> bearList, ref List<System.Double> distList, ref List<System.Double> arcList,
			ref List<System.Double> radList, ref List<bool> arcTypeList)
		{
			for (int i = 0; i < jobData.Count; i++)
			{
				LotData tmp = jobData[i];
				if (tmp.name == lotName)
				{
					bearList = tmp.bearList;
					distList = tmp.distList;
					arcList = tmp.arcList;
					radList = tmp.radList;
					arcTypeList = tmp.arcTypeList;
					return;
				}
			}
		}
		public void Report(string fileName)
		{
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\Lantevex\LotChecker", true);
			string units = "meter";
			if (regKey != null)
			{
				units = (string)regKey.GetValue("Units", "meter");
			}
			PdfDocument document = new PdfDocument();
			XGraphics gfx = XGraphics.FromPdfPage(document.AddPage());
			XFont font = new XFont("Courier New", 10, XFontStyleEx.Regular);
			XFont bfont = new XFont("Courier New", 10, XFontStyleEx.Bold);
			double Tolerance = .01;

			if (regKey != null)
			{
				Tolerance = Convert.ToDouble((string)regKey.GetValue("Tolerance", "0.01"));
			}



			// Sorts jobData in place by name using culture-aware CompareTo, so the report, and the
			// list afterwards, are alphabetical.
			for (int i = 0; i < jobData.Count; i++)
			{
				for (int j = i + 1; j < jobData.Count; j++)
				{
					if (jobData[j].name.CompareTo(jobData[i].name) < 0)
					{
						LotData tmp = jobData[i];
						jobData[i] = jobData[j];
						jobData[j] = tmp;
					}
				}
			}


			// Summary rows run 15 points apart from y=100; a row at y=745 is the last on a page,
			// so each summary page holds 44 rows.
			int yPt = 100;
			for (int i = 0; i < jobData.Count; i++)
			{
				// The header repeats on the first row and on each new summary page. It is drawn
				// before the empty-name check, so a skipped lot can still trigger a header.
				if (i == 0 || yPt > 750)
				{
					if (yPt > 750) { gfx = XGraphics.FromPdfPage(document.AddPage()); yPt = 100; }
					string str = $"Summary for {fileName}";
					gfx.DrawString(str, bfont, XBrushes.Black, new XRect(20, 50, 0, 0), XStringFormats.Default);

					str = "Parcel            Closure        Area";
					gfx.DrawString(str, bfont, XBrushes.Black, new XRect(40, 80, 0, 0), XStringFormats.Default);
				}
				LotData tmp = jobData[i];
				if (tmp.name == "")
				{
					continue;
				}
				string nm = tmp.name;
				// Names are padded to 10 characters so the closure column starts at a steady
				// position; longer names are not cut.
				while (nm.Count() < 10)
				{
					nm += " ";
				}

				// Misclose is recomputed from the stored lists, and the updated LotData is put
				// back into jobData.
				tmp.CalculateMisclose();
				jobData[i] = tmp;
				Bearing miscloseBearing = new Bearing();
				miscloseBearing.DValue = tmp.miscloseBearing;
				double tmpArea = tmp.calc_area();
				string areaStr;
				if (form1.Registered == true)
				{
					if (units == "feet")
					{
						// Area precision falls as size grows. For example, 56.789 prints as 56.79,
						// 345.67 as 345.7, and 12345.6 as 12346.
						if (tmpArea < 100) { areaStr = string.Format("{0:00.00} feet²", tmpArea); }
						else
						{
							if (tmpArea < 1000) { areaStr = string.Format("{0:000.0} feet²", tmpArea); }
							else { areaStr = string.Format("{0:0000} feet²", tmpArea); }
						}
					}
					else
					{
						if (tmpArea < 100) { areaStr = string.Format("{0:00.00} m²", tmpArea); }
						else
						{
							if (tmpArea < 1000) { areaStr = string.Format("{0:000.0} m²", tmpArea); }
							else { areaStr = string.Format("{0:0000} m²", tmpArea); }
						}
					}
				}
				else
				{
					// When form1.Registered is false, areas, distances and closure lines are
					// replaced with hash marks throughout the report.
					areaStr = "#########m²";
				}


				string lineStr = $"{nm}     {miscloseBearing.SValue}  ";
				gfx.DrawString(lineStr, bfont, XBrushes.Black, new XRect(40, yPt, 0, 0), XStringFormats.Default);
				XSize xz = gfx.MeasureString(lineStr, bfont);
				XSize xzt;
				string distStr;
				if (form1.Registered == true)
				{
					distStr = $"{tmp.miscloseDist:0.000}    ";
				}
				else
				{
					distStr = $"###########";
				}
				// A closure within tolerance is drawn bold; one above tolerance is drawn in the
				// regular font.
				if (tmp.miscloseDist > Tolerance)
				{
					gfx.DrawString(distStr, font, XBrushes.Black, new XRect(40 + (xz.Width), yPt, 0, 0), XStringFormats.Default);
					xzt = gfx.MeasureString(distStr, font);
				}
				else
				{
					gfx.DrawString(distStr, bfont, XBrushes.Black, new XRect(40 + (xz.Width), yPt, 0, 0), XStringFormats.Default);
					xzt = gfx.MeasureString(distStr, bfont);
				}
				gfx.DrawString(areaStr, bfont, XBrushes.Black, new XRect(40 + (xz.Width) + (xzt.Width), yPt, 0, 0), XStringFormats.Default);
				//print bearing, distance, area
				yPt += 15;
			}

			// Closure sheets always start on a fresh page, after the summary.
			PdfPage page = document.AddPage();
			gfx = XGraphics.FromPdfPage(page);
			yPt = 0;
			for (int i = 0; i < jobData.Count; i++)
			{
				LotData tmp = jobData[i];
				if (tmp.name == "")
				{
					continue;
				}
				int NumLines = tmp.distList.Count;
				// A lot moves to a new page unless it is first on the page or its rows plus about
				// 200 points of headings fit under y=750. For example, 10 lines at y=300 give
				// 300+150+200=650, so the lot stays.
				if (yPt > 0 && yPt + NumLines * 15 + 200 > 750)
				{
					page = document.AddPage();
					gfx = XGraphics.FromPdfPage(page);
					yPt = 0;
				}

				yPt += 50;
				string str = "=========================================================================";
				gfx.DrawString(str, bfont, XBrushes.Black, 20, yPt);

				string closureStr = $"Closure of {tmp.name} in {fileName}";
				yPt += 15;
				gfx.DrawString(closureStr, bfont, XBrushes.Black, 20, yPt);
				yPt += 15;
				gfx.DrawString(str, bfont, XBrushes.Black, 20, yPt);
				yPt += 25;

				str = "Line  Bearing          Distance       East          North        Angle";
				gfx.DrawString(str, bfont, XBrushes.Black, 20, yPt);
				yPt += 15;


				double OffsetEast = 0;
				double OffsetNorth = 0;
				// The turn direction of the lot decides whether each row shows the right-going or
				// left-going angle.
				bool isClockwise = tmp.CheckClockwise();


				for (int j = 0; j < tmp.bearList.Count; j++)
				{
					// Long lots can still overflow their page, so rows continue on a new page from
					// y=50.
					if (yPt > 750)
					{
						page = document.AddPage();
						gfx = XGraphics.FromPdfPage(page);
						yPt = 50;
					}
					// A curve row gets an extra line with its radius and arc length above the
					// bearing line; the index checks allow arc and radius lists shorter than the
					// bearing list.
					if (j < tmp.arcList.Count && j < tmp.radList.Count)
					{
						double arcDist = tmp.arcList[j];
						double radDist = tmp.radList[j];
						if (Math.Abs(arcDist) > .001 && Math.Abs(radDist) > .001)
						{
							string curveStr = String.Format("{0,-3}  Radius: {1:0.000}  Arc Distance: {2:0.000}", j + 1, radDist, arcDist);

							gfx.DrawString(curveStr, bfont, XBrushes.Black, 20, yPt);
							yPt += 15;
						}
					}
					String str1 = tmp.bearList[j].SValue;
					// Spaces are removed from the bearing text, and the result is right-aligned to
					// 10 characters.
					str1 = str1.Replace(" ", "");
					while (str1.Length < 10)
					{
						str1 = " " + str1;
					}

					double dist = tmp.distList[j];
					string distStr = string.Format("{0:.000}", dist);
					while (distStr.Length < 10)
					{
						distStr = " " + distStr;
					}
					string angStr = "";
					if (isClockwise == true)
					{ angStr = tmp.GetRightGoingAngleString(j); }
					else
					{ angStr = tmp.GetLeftGoingAngleString(j); }




					double OS_East = 0;
					double OS_North = 0;
					// Coordinates are running sums of each leg's east and north offsets from a
					// start at (0,0), so the last row shows where the traverse ends relative to
					// its start.
					Calcs.Radiate(tmp.bearList[j].DValue, tmp.distList[j], ref OS_East, ref OS_North);
					OffsetEast += OS_East;
					OffsetNorth += OS_North;

					String EastStr = string.Format("{0:0.000}", OffsetEast);
					while (EastStr.Length < 8)
					{
						EastStr = " " + EastStr;
					}
					String NorthStr = string.Format("{0:0.000}", OffsetNorth);
					while (NorthStr.Length < 8)
					{
						NorthStr = " " + NorthStr;
					}


					if (form1.Registered == true)
					{
						str = $"{String.Format("{0,-3}", j + 1)}  {str1}    {distStr}      {EastStr}       {NorthStr}      {angStr}  ";
					}
					else
					{
						//if unregistered, show hashmarks
						str = $"{String.Format("{0,-3}", $"##############################################################################")}";
					}
					gfx.DrawString(str, bfont, XBrushes.Black, 20, yPt);

					yPt += 15;

				}
				yPt += 15;
				double distance = 0;
				// Total traverse length, used for the closure ratio.
				for (int j = 0; j < tmp.distList.Count; j++)
				{
					distance += tmp.distList[j];
				}
				// if it doesn't close

				if (tmp.miscloseDist > .0005)
				{
					// Ratio is total length over closing error, truncated. For example, 500 / 0.02
					// = 25000 prints as 1 in 25000.
					int tmpDist = (int)(distance / tmp.miscloseDist);
					string distStr;
					if (form1.Registered == true)
					{
						distStr = $"Closure ratio = 1 in {(int)tmpDist}";
					}
					else
					{
						distStr = $"Closure ratio = 1 in #####";
					}
					gfx.DrawString(distStr, bfont, XBrushes.Black, 20, yPt);
					yPt += 15;
					if (form1.Registered == true)
					{
						distStr = $"Closing bearing = {Calcs.FormatBearing(tmp.miscloseBearing)}";
					}
					else
					{
						distStr = $"Closing bearing = ######";
					}
					gfx.DrawString(distStr, bfont, XBrushes.Black, 20, yPt);
					yPt += 15;
					if (form1.Registered == true)
					{
						distStr = $"Closing distance = {tmp.miscloseDist:0.000}";
					}
					else
					{
						distStr = $"Closing distance = ##########";
					}
					gfx.DrawString(distStr, bfont, XBrushes.Black, 20, yPt);
					yPt += 15;
					if (form1.Registered == true)
					{
						if (units == "feet") { distStr = $"Area = {tmp.calc_area():000.0} feet²"; }
						else { distStr = $"Area = {tmp.calc_area():000.0} m²"; }
					}
					else
					{
						distStr = $"Area = ###########";
					}
					gfx.DrawString(distStr, bfont, XBrushes.Black, 20, yPt);
				}
				// lot closes
				else
				{
					yPt += 15;
					// A closing error of 0.0005 or less is reported as closing, regardless of the
					// registry tolerance.
					str = "Lot closes.";
					gfx.DrawString(str, bfont, XBrushes.Black, 20, yPt);
				}
				yPt += 30;
				// Each lot sheet is stamped with the current local time.
				string dateStr = $"Printed on {DateTime.Now}";
				gfx.DrawString(dateStr, bfont, XBrushes.Black, new XRect(20, yPt, 0, 0), XStringFormats.Default);
			}
			string reportFileName = "";
			SaveFileDialog reportsaveFileDlg = new SaveFileDialog();
			reportsaveFileDlg.Filter = "PDF files (*.pdf)|*.pdf";
			if (reportsaveFileDlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					reportFileName = reportsaveFileDlg.FileName;
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error occurred: " + ex.Message);
				}
			}
			// Cancelling the dialog returns without writing anything; the built document is
			// discarded.
			if (string.IsNullOrEmpty(reportFileName))
			{
				return;
			}
			try
			{
				document.Save(reportFileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error writing report: " + ex.Message);
				// The report is opened only if it was written.
				return;
			}
			try
			{
				Process.Start(reportFileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error opening report: " + ex.Message);
			}
		}

		/// <summary>
		/// Typing a period removes the selected lot from jobData only; the combo list is not
		/// rebuilt, and a null selection matches no lot.
		/// </summary>
		void lotComboBox1_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '.')
			{
				String selected;
				System.Windows.Forms.ComboBox comboBox = (System.Windows.Forms.ComboBox)sender;
				selected = (string)comboBox.SelectedItem;
				deleteName(selected);
			}
		}

		/// <summary>
		/// Loads the chosen lot into the grid, then CalculateMisclose reads it back, computes
		/// closure and area, and re-stores it before the status text and the main form's lot
		/// display are updated.
		/// </summary>
		void changeSelected(string selected)
		{
			List<Bearing> bearList = new List<Bearing>();
			List<System.Double> distList = new List<System.Double>();
			List<System.Double> arcList = new List<System.Double>();
			List<System.Double> radList = new List<System.Double>();
			List<bool> arcTypeList = new List<bool>();
			GetData(selected, ref bearList, ref distList, ref arcList, ref radList, ref arcTypeList);

			DataGridChangeToName(selected, bearList, distList, arcList, radList, arcTypeList);
			double bearing = 0;
			double distance = 0;
			double area = 0;
			CalculateMisclose(ref bearing, ref distance, ref area);
			Bearing miscloseBearing = new Bearing();
			miscloseBearing.DValue = bearing;
			string str = $"{ miscloseBearing.SValue } @ {distance:0.000}   Area: {area:0.000}";
			textBox1.Text = str;

			form1.lotDisplay.Text = selected;
			form1.lotDisplay.SetData(bearList, distList, arcList, radList, arcTypeList);
			return;
		}

		/// <summary>
		/// Fires when the selection changes, including when Delete_Click sets SelectedIndex, which
		/// reloads the grid for the new lot.
		/// </summary>
		void lotComboBox1_SelectedIndexChanged(System.Object sender, EventArgs e)
		{
			String selected;
			System.Windows.Forms.ComboBox comboBox = (System.Windows.Forms.ComboBox)sender;
			selected = (string)comboBox.SelectedItem;
			changeSelected(selected);
		}

		public void GetBearDist(ref List<Bearing> bearList, ref List<double> distList, ref List<double> arcList, ref List<double> radList, ref List<bool> arcTypeList)
		{
			myDataGrid1.GetBearDist(ref bearList, ref distList, ref arcList, ref radList, ref arcTypeList);
		}

		public void ReverseBear(int i)
		{
			myDataGrid1.ReverseBear(i);
		}

		public void ReverseRad(int i)
		{
			myDataGrid1.ReverseRad(i);
		}


		/// <summary>
		/// Saves the grid before the list opens, so picking another lot does not lose the current
		/// edits.
		/// </summary>
		private void lotComboBox1_DropDown(System.Object sender, System.EventArgs e)
		{
			SaveDataGrid();
		}

		/// <summary>
		/// Keeps the Delete button 10 pixels from the right edge, lets the combo fill the space to
		/// its left, and gives the grid the client area minus 75 pixels for the rows above it.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			Delete.Left = ClientSize.Width - 10 - Delete.Width;
			lotComboBox1.Size = new Size(ClientSize.Width - 20 - Delete.Width - 10, 22);
			textBox1.Size = new Size(ClientSize.Width - 20, 22);
			myDataGrid1.Size = new Size(ClientSize.Width - 20, ClientSize.Height - 75);
			myDataGrid1.Invalidate();

		}

		private void myDataGrid1_SizeChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Deletes the first lot named by the combo text, rebuilds the combo list from jobData, and
		/// selects its first item. Because the combo is sorted, that item is the alphabetically
		/// first lot. If no name matches, nothing changes.
		/// </summary>
		private void Delete_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < jobData.Count; i++)
			{
				if (jobData[i].name == lotComboBox1.Text)
				{
					jobData.RemoveAt(i);
					ComboClear();
					for (int j = 0; j < jobData.Count; j++)
					{
						ComboAddItem(jobData[j].name);
					}
					if (jobData.Count > 0)
					{
						lotComboBox1.SelectedIndex = 0;
						lotComboBox1.Text = lotComboBox1.Items[0].ToString();
					}
					break;
				}
			}
			Invalidate();
		}

		// lot names can be edited, so the old
		// name has to be changed in the jobData
		private void lotComboBox1_KeyDown(object sender, KeyEventArgs e)
		{
			oldName = lotComboBox1.Text;

		}

		/// <summary>
		/// Applies a rename after each keystroke: the lot that had the pre-key name keeps its
		/// position in jobData under the new name. The list is rebuilt and the caret is put back at
		/// the end of the text, because ComboClear resets the text.
		/// </summary>
		private void lotComboBox1_KeyUp(object sender, KeyEventArgs e)
		{
			LotData tmp;
			int i;
			newName = lotComboBox1.Text;
			for (i = 0; i < jobData.Count; i++)
			{
				tmp = jobData[i];
				if (tmp.name == oldName)
				{
					tmp.name = newName;
					jobData.RemoveAt(i);
					jobData.Insert(i, tmp);
					ComboClear();
					for (int j = 0; j < jobData.Count; j++)
					{
						ComboAddItem(jobData[j].name);
					}
					lotComboBox1.Text = newName;
					lotComboBox1.SelectionStart = newName.Length;
					break;
				}
			}
			Invalidate();
		}

		/// <summary>
		/// Releases designer-created components along with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and wires the child controls. The combo is sorted, so its order is independent
		/// of jobData order.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.Delete = new System.Windows.Forms.Button();
			this.myDataGrid1 = new MyDataGrid();
			this.lotComboBox1 = new LotComboBox();
			((System.ComponentModel.ISupportInitialize)(this.myDataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(13, 44);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(479, 22);
			this.textBox1.TabIndex = 2;
			// 
			// Delete
			// 
			this.Delete.Location = new System.Drawing.Point(376, 13);
			this.Delete.Name = "Delete";
			this.Delete.Size = new System.Drawing.Size(116, 23);
			this.Delete.TabIndex = 3;
			this.Delete.Text = "Delete";
			this.Delete.UseVisualStyleBackColor = true;
			this.Delete.Click += new System.EventHandler(this.Delete_Click);
			// 
			// myDataGrid1
			// 
			this.myDataGrid1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.myDataGrid1.Location = new System.Drawing.Point(13, 68);
			this.myDataGrid1.Name = "myDataGrid1";
			this.myDataGrid1.RowTemplate.Height = 24;
			this.myDataGrid1.Size = new System.Drawing.Size(479, 362);
			this.myDataGrid1.TabIndex = 1;
			this.myDataGrid1.SizeChanged += new System.EventHandler(this.myDataGrid1_SizeChanged);
			// 
			// lotComboBox1
			// 
			this.lotComboBox1.FormattingEnabled = true;
			this.lotComboBox1.Location = new System.Drawing.Point(13, 13);
			this.lotComboBox1.Name = "lotComboBox1";
			this.lotComboBox1.Size = new System.Drawing.Size(318, 24);
			this.lotComboBox1.Sorted = true;
			this.lotComboBox1.TabIndex = 0;
			this.lotComboBox1.DropDown += new System.EventHandler(this.lotComboBox1_DropDown);
			this.lotComboBox1.SelectedIndexChanged += new System.EventHandler(this.lotComboBox1_SelectedIndexChanged);
			this.lotComboBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lotComboBox1_KeyDown);
			this.lotComboBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lotComboBox1_KeyPress);
			this.lotComboBox1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lotComboBox1_KeyUp);
			// 
			// EntryForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(510, 450);
			this.ControlBox = false;
			this.Controls.Add(this.Delete);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.myDataGrid1);
			this.Controls.Add(this.lotComboBox1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EntryForm";
			this.Text = "EntryForm";
			((System.ComponentModel.ISupportInitialize)(this.myDataGrid1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

	}
}
