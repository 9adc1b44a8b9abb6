/*
 * Holds one lot as parallel lists indexed by line. Format pads the lists to the length of bearList
 * and marks arcs. Traverse walks the chords from the origin and is shared by CalculateMisclose,
 * calc_area and CheckClockwise. The angle strings compare each line with the one before it,
 * wrapping from the first line to the last.
 */
using System;
using System.Collections.Generic;

namespace MiscloseApp
{
	/// <summary>
	/// A struct, so a copy shares its lists but gets its own misclose fields.
	/// </summary>
	public struct LotData
	{
		public string name;
		public List<Bearing> bearList;
		public List<double> distList;
		public List<double> arcList;
		public List<double> radList;
		public List<bool> arcTypeList;
		public double miscloseBearing;
		public double miscloseDist;

		/// <summary>
		/// Appends zeros until every list is as long as bearList. It marks an arc only when both
		/// the arc and the radius exceed 0.001, and never clears a mark.
		/// </summary>
		public void Format()
		{
			while (arcList.Count < bearList.Count)
			{
				arcList.Add(0);
			}
			while (radList.Count < bearList.Count)
			{
				radList.Add(0);
			}
			while (arcTypeList.Count < bearList.Count)
			{
				arcTypeList.Add(false);
			}
			for (int i = 0; i < bearList.Count; i++)
			{
				if ((Math.Abs(arcList[i]) > .001) && (Math.Abs(radList[i]) > .001))
				{
					arcTypeList[i] = true;
				}
			}
		}

		/// <summary>
		/// Lot 7 in the tests ends at east -0.02, north 0, giving a distance of 0.020 and a back
		/// bearing of atan2(0.02, 0) = 90. Ends closer than 1e-9 count as closed, with bearing 0.
		/// </summary>
		public void CalculateMisclose()
		{
			double east = 0;
			double north = 0;
			Traverse(ref east, ref north);
			miscloseDist = Math.Sqrt(east * east + north * north);
			miscloseBearing = 0;
			if (miscloseDist < 1e-9)
			{
				miscloseDist = 0;
				return;
			}
			Bearing back = new Bearing();
			back.DValue = Math.Atan2(-east, -north) * 180 / Math.PI;
			miscloseBearing = back.DValue;
		}

		// runs the lines from (0, 0) to the end point; returns twice the signed area inside the chords, negative when clockwise
		private double Traverse(ref double east, ref double north)
		{
			double sum = 0;
			for (int i = 0; i < bearList.Count; i++)
			{
				double lineEast = 0;
				double lineNorth = 0;
				Calcs.Radiate(bearList[i].DValue, distList[i], ref lineEast, ref lineNorth);
				// Shoelace term; the 10 by 10 square of Lot 8 sums to -200.
				sum += east * (north + lineNorth) - (east + lineEast) * north;
				east += lineEast;
				north += lineNorth;
			}
			return sum;
		}

		/// <summary>
		/// Chord area plus or minus each arc's circular segment; arcList, radList and arcTypeList
		/// must be as long as bearList. For an arc of 31.416 on radius 20, theta is 1.5708 and the
		/// segment is 200 × 0.5708 = 114.16.
		/// </summary>
		public double calc_area()
		{
			double east = 0;
			double north = 0;
			double sum = Traverse(ref east, ref north);
			double area = Math.Abs(sum) / 2;
			for (int i = 0; i < bearList.Count; i++)
			{
				if (!arcTypeList[i])
				{
					continue;
				}
				double radius = radList[i];
				double theta = arcList[i] / Math.Abs(radius);
				double segment = radius * radius / 2 * (theta - Math.Sin(theta));
				// a right-turning curve bulges out of a clockwise lot
				area += ((radius > 0) == (sum < 0)) ? segment : -segment;
			}
			return area;
		}

		public bool CheckClockwise()
		{
			double east = 0;
			double north = 0;
			return Traverse(ref east, ref north) < 0;
		}

		public string GetRightGoingAngleString(int j)
		{
			// For a previous bearing of 0 and a current bearing of 90, this gives 0 + 180 - 90 =
			// 90.
			return Calcs.FormatBearing(PreviousBearing(j) + 180 - bearList[j].DValue);
		}

		public string GetLeftGoingAngleString(int j)
		{
			// For the same lines this gives 90 - 0 - 180 = -90, which FormatBearing wraps to 270.
			return Calcs.FormatBearing(bearList[j].DValue - PreviousBearing(j) - 180);
		}

		private double PreviousBearing(int j)
		{
			// For j = 0 this takes the last line.
			return bearList[(j + bearList.Count - 1) % bearList.Count].DValue;
		}
	}
}
