using System;

namespace Evritra.TELREVEX.IA.XML
{
	/// <summary>
	/// Compares two snapshot versions and writes the HTML report: XML.exe BASE OTHER.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			XMLCompare xmlCompare = new XMLCompare();
			xmlCompare.SetCHKList(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]));
			xmlCompare.CompareVersionsAndOutputHtml();
		}
	}
}
