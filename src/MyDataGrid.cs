/*
 * A grid with Bearing, Distance, Arc and Radius columns; SetUp must run before any edit.
 * GetBearDist parses the rows into parallel lists, ChangeToName refills the grid from such lists,
 * and SelectedText places picked drawing text. Every finished cell edit calls back into
 * Form1.Recalculate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MiscloseApp
{
	public class MyDataGrid : DataGridView
	{
		/// <summary>
		/// Null until SetUp runs; only the edit handler uses it.
		/// </summary>
		private Form1 form1;

		public void SetUp(Form1 form)
		{
			form1 = form;
			Columns.Add("Bearing", "Bearing");
			Columns.Add("Distance", "Distance");
			Columns.Add("Arc", "Arc");
			Columns.Add("Radius", "Radius");
			CellEndEdit += new DataGridViewCellEventHandler(MyDataGrid_CellEndEdit);
		}

		private void MyDataGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			form1.Recalculate();
		}

		private string CellText(int row, string column)
		{
			// Convert.ToString turns an empty cell's null into "".
			return Convert.ToString(Rows[row].Cells[column].Value).Trim();
		}

		/// <summary>
		/// Appends to the lists it is given. A row whose bearing or distance does not parse is
		/// skipped whole, so list indexes can drift from grid rows. An unparsed arc or radius
		/// becomes 0.
		/// </summary>
		public void GetBearDist(ref List<Bearing> bearList, ref List<double> distList, ref List<double> arcList, ref List<double> radList, ref List<bool> arcTypeList)
		{
			for (int i = 0; i < Rows.Count; i++)
			{
				if (Rows[i].IsNewRow)
				{
					continue;
				}
				Bearing bearing = new Bearing();
				double distance;
				try
				{
					bearing.SValue = CellText(i, "Bearing");
				}
				catch (FormatException)
				{
					continue;
				}
				if (!double.TryParse(CellText(i, "Distance"), out distance))
				{
					continue;
				}
				double arc;
				double radius;
				double.TryParse(CellText(i, "Arc"), out arc);
				double.TryParse(CellText(i, "Radius"), out radius);
				bearList.Add(bearing);
				distList.Add(distance);
				arcList.Add(arc);
				radList.Add(radius);
				arcTypeList.Add(arc != 0 && radius != 0);
			}
		}

		/// <summary>
		/// Arc and radius cells are filled only for lines marked as arcs.
		/// </summary>
		public void ChangeToName(string lotName, List<Bearing> bearList, List<double> distList, List<double> arcList, List<double> radList, List<bool> arcTypeList)
		{
			Rows.Clear();
			for (int i = 0; i < bearList.Count; i++)
			{
				if (arcTypeList[i])
				{
					Rows.Add(bearList[i].SValue, distList[i].ToString(), arcList[i].ToString(), radList[i].ToString());
				}
				else
				{
					Rows.Add(bearList[i].SValue, distList[i].ToString());
				}
			}
		}

		public void NewMisclose()
		{
			Rows.Clear();
		}

		public void CalculateMisclose(ref double bearing, ref double distance)
		{
			// Runs the misclose on a temporary lot built from the grid alone.
			LotData tmp = new LotData();
			tmp.bearList = new List<Bearing>();
			tmp.distList = new List<double>();
			tmp.arcList = new List<double>();
			tmp.radList = new List<double>();
			tmp.arcTypeList = new List<bool>();
			GetBearDist(ref tmp.bearList, ref tmp.distList, ref tmp.arcList, ref tmp.radList, ref tmp.arcTypeList);
			tmp.CalculateMisclose();
			bearing = tmp.miscloseBearing;
			distance = tmp.miscloseDist;
		}

		// bearing, distance, then the next bearing; with R or A held, the last line's radius or arc
		public void SelectedText(string str, bool rKey, bool aKey)
		{
			// The last real row, or -1 when only the new row exists. Picks alternate: "0%%d00'00""
			// starts a row, "100" fills its distance, and "90" starts the next row.
			int last = NewRowIndex - 1;
			if (rKey || aKey)
			{
				if (last >= 0)
				{
					// R wins when both keys are held.
					Rows[last].Cells[rKey ? "Radius" : "Arc"].Value = str;
				}
			}
			else if (last < 0 || CellText(last, "Distance") != "")
			{
				Rows.Add(str);
			}
			else if (CellText(last, "Bearing") == "")
			{
				Rows[last].Cells["Bearing"].Value = str;
			}
			else
			{
				Rows[last].Cells["Distance"].Value = str;
			}
		}

		public void ReverseBear(int i)
		{
			Bearing bearing = new Bearing();
			// An unreadable bearing cell throws FormatException here; a readable one wraps, so 90
			// becomes 270.
			bearing.SValue = CellText(i, "Bearing");
			bearing.DValue += 180;
			Rows[i].Cells["Bearing"].Value = bearing.SValue;
		}

		public void ReverseRad(int i)
		{
			double radius;
			// "20" becomes "-20", and an unparsed radius is left as it is.
			if (double.TryParse(CellText(i, "Radius"), out radius))
			{
				Rows[i].Cells["Radius"].Value = (-radius).ToString();
			}
		}
	}
}
