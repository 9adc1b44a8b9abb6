// Stand-in for the WW.Cad library (Wout Ware's CadLib), which no registry serves.
// It only reads the TEXT and MTEXT entities of a DXF drawing (group code 1); it does not render.
// EntryForm's usings name the other namespaces, which hold nothing here.
using System.Collections.Generic;
using System.IO;

namespace WW.Cad.Drawing { }
namespace WW.Cad.Base { }
namespace WW.Cad.Model.Tables { }

namespace WW.Cad.Model.Entities
{
	public static class DxfTexts
	{
		public static List<string> Read(string path)
		{
			List<string> texts = new List<string>();
			string[] lines = File.ReadAllLines(path);
			string entity = "";
			for (int i = 0; i + 1 < lines.Length; i += 2)
			{
				string code = lines[i].Trim();
				if (code == "0")
				{
					entity = lines[i + 1].Trim();
				}
				else if (code == "1" && (entity == "TEXT" || entity == "MTEXT"))
				{
					texts.Add(lines[i + 1].Trim());
				}
			}
			return texts;
		}
	}
}
