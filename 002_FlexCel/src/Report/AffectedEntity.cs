/*
 * Parses an include tag into a node that carries a PartialInvoker for the included content. When
 * the node is evaluated, it hands that invoker to the runner's first-left node. Parse splits the
 * tag into five argument slots and resolves the first three. It then raises the report's
 * OnGetInclude event and loads the data itself only when no handler supplied any. Finally it
 * checks the static/dynamic and row/column copy keywords before building the invoker. Dispose
 * releases the invoker before the base class cleans up.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class AffectedEntity: NodeList
	{
		internal PartialInvoker child;
		private readonly bool copyRows;
		private readonly bool copyCols;
        
        internal AffectedEntity(string value, TOneCellValue nullKillsCycle, PartialInvoker sPart, bool copyRows, bool copyCols)
            : base(value, TValueType.Include, -1)
		{
			this.child = sPart;
			this.copyCols = copyCols;
			this.copyRows = copyRows;
		}

        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
        [System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
        internal static AffectedEntity Parse(ExcelFile xls, RegExNode exNode, CorpubPublish format, FlexCelReport report, TOneCellValue column, TRichString value, TRichString modifiers)
		{
			// Five slots are filled from the tag text. Slot 0 becomes the include file name, slots
			// 1 and 2 go to the PartialInvoker, slot 3 holds the static/dynamic keyword and slot 4
			// the row/column copy keyword; only the first three are required.
			TRichString[] libs = new TRichString[5];
			MvxAppStart.WriteModifiers(value, modifiers, libs, true);

            // Each required slot is parsed as an expression. If that yields a cell value, it is
            // evaluated at position 0,0 and its result, converted to text with the current
            // culture, replaces the slot.
            for (int i = 0; i < 3; i++)
			{
				if (libs[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
                TOneCellValue cell = MvxAppStart.GetStartOffset(libs[i].ToString(), xls, exNode, -1, format, report);
				if (cell != null)
				{
					IndexedNode r = new IndexedNode();
					cell.ToProper(0, 0, 0, 0, r);
					if (r != null) libs[i] = new TRichString(Convert.ToString(r.HTTOPRIGHT, CultureInfo.CurrentCulture));
				}
			}

			GetIncludeEventArgs e = new GetIncludeEventArgs(xls, libs[0].ToString(), null);
			report.OnGetInclude(e);

            // Only when no event handler supplied data does SelectMedia load it. When a handler
            // did, FileName is cleared so the invoker receives an empty name.
            if (e.IncludeData == null)
            {
                e.IncludeData = PartialInvoker.SelectMedia(e, xls);
            }
            else e.FileName = string.Empty;
            
            string staticIncludeStr = libs[3] == null ? string.Empty : libs[3].ToString(CultureInfo.InvariantCulture);
			bool isStaticInclude = string.Equals(staticIncludeStr, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			// An empty slot 3 counts as dynamic, so any text other than the two keywords (compared
			// case-insensitively) throws.
			bool isDynamicInclude = staticIncludeStr.Length == 0 || string.Equals(staticIncludeStr, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!isStaticInclude && !isDynamicInclude) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, staticIncludeStr, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			string copyRCStr = libs[4] == null ? string.Empty : libs[4].ToString(CultureInfo.InvariantCulture);
			bool copyRows = string.Equals(copyRCStr, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool copyCols = string.Equals(copyRCStr, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool copyRowsAndCols = string.Equals(copyRCStr, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
			// An empty slot 4 is allowed and leaves both copy flags false.
			if (copyRCStr.Length > 0 && !copyRows && !copyCols && !copyRowsAndCols) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, copyRCStr, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

            // The combined rows-and-columns keyword sets both flags. The invoker receives
            // report.Mutator + 1 and the static flag.
            return new AffectedEntity(value.ToString(), column, new PartialInvoker(e.IncludeData, libs[1].ToString(), MvxAppStart.SetClassLayout(libs[2].ToString(), value.ToString()), format, modifiers.ToString(), report.Mutator + 1, report.RenderRect(), e.FileName, isStaticInclude, report), copyRows || copyRowsAndCols, copyCols || copyRowsAndCols);
		}

		#region IDisposable
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The field is cleared after disposal so a later Dispose call does not dispose
					// the invoker again. The finally block still runs base disposal if this
					// throws.
					if (child != null) child.Dispose();
					child = null;
				}

			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion
        
		protected override void MarkAsChanged(int packet, int handshake, int sequence, int reset, IndexedNode runnersChilden)
		{
			base.MarkAsChanged(packet, handshake, sequence, reset, runnersChilden);

			// Nothing is passed on when there is no first-left node. Otherwise the first two
			// position arguments are each raised by one.
			if (runnersChilden.FirstLeft != null)
			{
                runnersChilden.FirstLeft.GetTimestamp(new DerivedNew(child, packet + 1, handshake + 1, copyRows, copyCols));
			}
		}
	}
}
