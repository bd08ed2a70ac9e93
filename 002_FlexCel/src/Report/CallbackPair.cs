using System;
using System.Drawing;
using FlexCel.Core;
#if (MONOTOUCH)
	using Color = System.Drawing.Color;
#endif

namespace FlexCel.Report
{
	internal class CallbackPair: FuncBuilder
	{
		internal ChangePassword Scales;
		private readonly bool CopyRows;
		private readonly bool CopyCols;

		internal CallbackPair(string TagText, TOneCellValue DefaultValue, ChangePassword IncludeInfo, bool InsertRows, bool InsertCols): base(TagText, TValueType.Include, -1)
		{
			this.Scales = IncludeInfo;
			this.CopyRows = InsertRows;
			this.CopyCols = InsertCols;
		}

		internal static CallbackPair ParseRoot(ExcelFile Xls, OracleDelegate DataInfo, UnaryPixelOp Band, FlexCelReport Report, TOneCellValue DefaultValue, TRichString FullTag, TRichString Parameters)
		{		
			TRichString[] words = new TRichString[5];
			EventSpec.HasBounds(FullTag, Parameters, words, true);
			for (int i = 0; i < 3; i++) //All but the 2 optional parameters
			{
				if (words[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]");
				TOneCellValue v = EventSpec.Polygon(words[i].ToString(), Xls, DataInfo, -1, Band, Report);
				if (v != null)
				{
					XmlFoldStart ss = new XmlFoldStart();
					v.ParseBuffer(0, 0, 0, 0, ss);
					if (ss != null)
					{
						words[i] = new TRichString(Convert.ToString(ss.AdoAdapter, System.Globalization.CultureInfo.CurrentCulture));									
					}
				}
			}

			GetIncludeEventArgs args = new GetIncludeEventArgs(Xls, words[0].ToString(), null);
			Report.OnGetInclude(args);
			if (args.IncludeData == null)
			{
				args.IncludeData = ChangePassword.IsCongruent(args, Xls);
			}
			else
			{
				args.FileName = string.Empty;
			}
			string emitDependencies = words[3] == null? string.Empty: words[3].ToString(System.Globalization.CultureInfo.InvariantCulture);
			bool staticInclude = String.Equals(emitDependencies, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			bool dynamicInclude = emitDependencies.Length == 0 || String.Equals(emitDependencies, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!staticInclude && !dynamicInclude) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, emitDependencies, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
			string trackLines = words[4] == null? string.Empty: words[4].ToString(System.Globalization.CultureInfo.InvariantCulture);
			bool copyRows = String.Equals(trackLines, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool copyCols = String.Equals(trackLines, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool copyAll = String.Equals(trackLines, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
			if (trackLines.Length > 0 && !copyRows && !copyCols && !copyAll) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, trackLines, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

			return new CallbackPair(FullTag.ToString(), DefaultValue, 
				new ChangePassword(args.IncludeData, words[1].ToString(), EventSpec.RemoveUser(words[2].ToString(), FullTag.ToString()), Band, Parameters.ToString(), Report.IsValidCss + 1, Report.UpdateOffsets(), args.FileName, staticInclude, Report), 
				copyRows || copyAll, copyCols || copyAll);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (Scales != null) Scales.Dispose();
					this.Scales = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void MyMethod(int Row, int Col, int RowOffset, int ColOffset, XmlFoldStart Value)
		{
			base.MyMethod(Row, Col, RowOffset, ColOffset, Value);
			if (Value.StartOffset != null)
			{
				Value.StartOffset.Difference(new MvxSetup(Scales, Row +1, Col + 1, CopyRows, CopyCols));
			}
		}
	}
}
