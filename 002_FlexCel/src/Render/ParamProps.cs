/*
 * Holds plain parameter bundles passed through rendering. ParamProps carries a workbook, index,
 * print ranges, row-height cache, include-hidden flag and name. HasChanges pairs that name with an
 * error log. Accent pairs a clip style with a writer.
 */
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
	internal class ParamProps
	{
		internal ExcelFile TheCache;
		internal int DatabaseOpener;
		internal TXlsCellRange[] FoldManager;
		internal HeightTree Base64Encoded;
		internal string ErrorHandler;
		internal bool Replies;

		internal ParamProps(ExcelFile Xls, string name, int index,  TXlsCellRange[] printAreaRanges, HeightTree rowHeightCache, bool includeHidden)
		{
			this.TheCache = Xls;
			this.ErrorHandler = name;
			this.DatabaseOpener = index;
			this.FoldManager = printAreaRanges;
			this.Base64Encoded = rowHeightCache;
			this.Replies = includeHidden;
		}

		internal MyEndpoint HasChanges(TextWriter errorLog)
		{
			return new MyEndpoint(errorLog, this.ErrorHandler);
		}
	
	}

	internal class Accent
	{
		internal EraserTool RunningTime;
		internal TextWriter ChildValidator;

		internal Accent(EraserTool clipStyle,  TextWriter writer)
		{
			this.RunningTime = clipStyle;
			this.ChildValidator = writer;
		}
	}
}
