/*
 * Checks the lot arithmetic with xUnit: parsing and formatting bearing text, the misclose gap, the
 * area including curve segments, and the angles between lines. Each lot test builds its LotData
 * through the Lot helper, so the lists are filled and Format runs before any calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiscloseApp;
using Xunit;

namespace MiscloseApp.Tests
{
	public class LotArithmeticTests
	{
		/// <summary>
		/// Arcs and radii default to empty lists and arcTypeList is always left empty, so plain
		/// straight-sided lots need only bearings and distances.
		/// </summary>
		static LotData Lot(double[] bearings, double[] distances, double[] arcs = null, double[] radii = null)
		{
			LotData lot = new LotData();
			lot.bearList = bearings.Select(b => new Bearing { DValue = b }).ToList();
			lot.distList = distances.ToList();
			lot.arcList = (arcs ?? new double[0]).ToList();
			lot.radList = (radii ?? new double[0]).ToList();
			lot.arcTypeList = new List<bool>();
			lot.Format();
			return lot;
		}

		[Fact]
		public void BearingTextIsParsedAndFormatted()
		{
			string[] typed = { "123.4550", "123%%d45'50\"", "123 45 50", "123°45'50\"" };
			foreach (string text in typed)
			{
				Assert.Equal("123° 45' 50\"", new Bearing { SValue = text }.SValue);
			}
			Assert.Equal("90° 00' 00\"", new Bearing { SValue = "90" }.SValue);
			// 10° 59' 59.6" rounds the seconds up to 60, which carries into minutes and then
			// degrees, giving 11° 00' 00".
			Assert.Equal("11° 00' 00\"", new Bearing { DValue = 10 + 59 / 60.0 + 59.6 / 3600 }.SValue);
			Assert.Equal(270, new Bearing { DValue = -90 }.DValue, 9);
			Assert.Throws<FormatException>(() => new Bearing { SValue = "Lot" });
		}

		[Fact]
		public void MiscloseIsTheGapBackToTheStart()
		{
			// In this rectangle the last side runs 0.02 too far, so the expected gap is 0.02 at
			// bearing 90.
			LotData lot = Lot(new double[] { 0, 90, 180, 270 }, new double[] { 100, 50, 100, 50.02 });
			lot.CalculateMisclose();
			Assert.Equal(90, lot.miscloseBearing, 6);
			Assert.Equal(0.02, lot.miscloseDist, 6);

			lot.distList[3] = 50;
			lot.CalculateMisclose();
			Assert.Equal(0, lot.miscloseBearing);
			Assert.Equal(0, lot.miscloseDist);
		}

		[Fact]
		public void CurveSegmentIsAddedWhereItBulgesOutAndTakenOffWhereItBulgesIn()
		{
			// A chord of 50 on a radius of 30 subtends theta = 2·asin(25/30), and the segment area
			// is r²/2·(theta − sin theta).
			double theta = 2 * Math.Asin(25 / 30.0);
			double segment = 30 * 30 / 2.0 * (theta - Math.Sin(theta));
			double[] distances = { 100, 50, 100, 50 };
			double[] arcs = { 0, 0, 0, 30 * theta };
			double[] clockwise = { 0, 90, 180, 270 };
			double[] anticlockwise = { 180, 90, 0, 270 };

			Assert.Equal(5000, Lot(clockwise, distances).calc_area(), 6);
			// The radius sign, taken together with the traverse direction, decides whether the
			// segment is added or subtracted.
			Assert.Equal(5000 + segment, Lot(clockwise, distances, arcs, new double[] { 0, 0, 0, 30 }).calc_area(), 6);
			Assert.Equal(5000 - segment, Lot(clockwise, distances, arcs, new double[] { 0, 0, 0, -30 }).calc_area(), 6);
			Assert.Equal(5000 - segment, Lot(anticlockwise, distances, arcs, new double[] { 0, 0, 0, 30 }).calc_area(), 6);
			Assert.True(Lot(clockwise, distances).CheckClockwise());
			Assert.False(Lot(anticlockwise, distances).CheckClockwise());
		}

		[Fact]
		public void AnglesAreTakenFromThePreviousLine()
		{
			double[] sides = { 10, 10, 10 };
			LotData clockwise = Lot(new double[] { 0, 120, 240 }, sides);
			LotData anticlockwise = Lot(new double[] { 0, 240, 120 }, sides);
			Assert.Equal("60° 00' 00\"", clockwise.GetRightGoingAngleString(0));
			Assert.Equal("60° 00' 00\"", clockwise.GetRightGoingAngleString(1));
			Assert.Equal("60° 00' 00\"", anticlockwise.GetLeftGoingAngleString(0));
			Assert.Equal("300° 00' 00\"", clockwise.GetLeftGoingAngleString(1));
		}
	}
}
