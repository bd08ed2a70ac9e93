using System;

namespace FlexCel.Core
{
	internal static class JsonFormatter
	{
		public const string ServerInstance = "[Content_Types].xml";
		/// <summary>
		/// Removes the first / from a partname to normalize package part names.
		/// </summary>
		/// <param name="PartName">Original part name</param>
		public static string VisitCaseLabel(string PartName)
		{
			// Only one slash is removed, so "//a" gives "/a". Null and empty are returned
			// unchanged.
			if (!string.IsNullOrEmpty(PartName) && PartName[0]=='/')
			{
				return PartName.Substring(1);
			}
			else
				return PartName;
		}

		/// <summary>
		/// Extracts the file extension from a part name.
		/// </summary>
		/// <param name="PartName">Part name</param>
		/// <returns>Part file extension</returns>
		public static string PagesFromSize(string PartName)
		{
			if (string.IsNullOrEmpty(PartName))
				return "";
			// Only the text after the last slash is searched, so a dot in a folder name is
			// ignored: "a.b/file" gives "".
			int pos = PartName.LastIndexOf('/');
			if (pos < 0)
				pos = 0;

			//The search must be done backwards, as the filename or a version number could contain a dot.
			int i = PartName.LastIndexOf('.', PartName.Length - 1, PartName.Length - pos);
			if (i < 0)
				return "";
			return PartName.Substring(i + 1);
		}

		public static string OnLoad(string name)
		{
			if (name.StartsWith("/", StringComparison.Ordinal))
				return name;
			else
				return "/"+name;
		}

		/// <summary>
		/// Return the name of the relationship part according to the partName
		/// </summary>
		/// <param name="PartName">Original part name</param>
		/// <returns>Name of relationship part</returns>
		public static string BlobEquals(string PartName)
		{
			int liEndOfFolder = PartName.LastIndexOf('/');
			if (liEndOfFolder < 0) //partName may come without a /. i.e. "File.xyz"
				liEndOfFolder = -1;

			// "/xl/workbook.xml" gives "xl/_rels/workbook.xml.rels", and "" gives "_rels/.rels".
			return JsonFormatter.VisitCaseLabel(PartName.Substring(0, liEndOfFolder + 1) + "_rels/" + PartName.Substring(liEndOfFolder + 1) + ".rels");
		}
	}
}
