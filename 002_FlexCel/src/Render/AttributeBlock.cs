/*
 * Holds a workbook, a path string, a sheet number, cell ranges, extensions and a flag, all set
 * once by the constructor. CtorTypes pairs the stored path with a caller-supplied writer.
 */
#pragma warning disable 1591  // Missing XML comment for publicly visible type or member

using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class AttributeBlock
	{
		internal ExcelFile Birthday;
		internal int HeaderNames;
		internal TXlsCellRange[] NumSizes;
		internal LinqExtensions BtnDock;
		internal string UseInlinePath;
		internal bool LoadedPlugins;

		internal AttributeBlock(ExcelFile xls, string path, int sheet, TXlsCellRange[] ranges, LinqExtensions extensions, bool loadedPlugins)
		{
			Birthday = xls;
			UseInlinePath = path;
			HeaderNames = sheet;
			NumSizes = ranges;
			BtnDock = extensions;
			LoadedPlugins = loadedPlugins;
		}

		/// <summary>
		/// Each call builds a new LeafOct. The writer comes from the caller and the path comes from
		/// the constructor.
		/// </summary>
		internal LeafOct CtorTypes(TextWriter writer)
		{
			return new LeafOct(writer, UseInlinePath);
		}
	}
}
