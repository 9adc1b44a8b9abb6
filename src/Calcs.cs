/*
 * Survey helpers shared by lots and the display. Bearings run clockwise from north, so a bearing
 * of 90 radiates due east.
 */
using System;

namespace MiscloseApp
{
	public static class Calcs
	{
		public static void Radiate(double bearing, double distance, ref double east, ref double north)
		{
			double radians = bearing * Math.PI / 180;
			east = distance * Math.Sin(radians);
			north = distance * Math.Cos(radians);
		}

		public static string FormatBearing(double bearing)
		{
			// Rounds to whole seconds and wraps into one turn, so 359.99999 prints 0° 00' 00".
			long seconds = ((long)Math.Round(bearing * 3600) % 1296000 + 1296000) % 1296000;
			return $"{seconds / 3600}° {seconds / 60 % 60:00}' {seconds % 60:00}\"";
		}
	}
}
