/*
 * Installs the PDF font resolver, then runs the main window.
 */
using System;
using System.Windows.Forms;
using PdfSharp.Fonts;

namespace MiscloseApp
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			GlobalFontSettings.FontResolver = new FontResolver();
			Application.Run(new Form1());
		}
	}
}
