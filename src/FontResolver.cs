using System.IO;
using PdfSharp.Fonts;

namespace MiscloseApp
{
	// the report's "Courier New" from Debian's fonts-liberation: Liberation Mono has the same metrics
	public class FontResolver : IFontResolver
	{
		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			return new FontResolverInfo(isBold ? "LiberationMono-Bold" : "LiberationMono-Regular");
		}

		public byte[] GetFont(string faceName)
		{
			return File.ReadAllBytes("/usr/share/fonts/truetype/liberation/" + faceName + ".ttf");
		}
	}
}
