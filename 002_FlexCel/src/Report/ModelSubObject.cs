/*
 * Builds and evaluates an include tag. EndOpWithCatch splits the tag into up to five parameters
 * and evaluates the first three as expressions. It lets the report's include event supply the
 * data, loading it from the file name otherwise, and validates the static/dynamic and copy
 * options. All of this is wrapped in a ConsumerInfo. On evaluation the object emits the base value
 * and, if the log has an Exhaust target, hands it a JConstructor built with row + 1 and col + 1.
 * Dispose releases the ConsumerInfo.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{


	/// <summary>
	/// Represent a <#include> directive
	/// </summary>
	internal class ModelSubObject : ExplicitBlock
	{
	    internal ConsumerInfo Confidential;
        private bool CopyRows;
        private bool CopyColumns;

		internal ModelSubObject(string tagText, TOneCellValue parentValue, ConsumerInfo aCi, bool copyRows, bool copyColumns)
            : base(tagText, TValueType.Include, -1)
		{
		    Confidential = aCi;
			CopyRows = copyRows;
			CopyColumns = copyColumns;
		}



        internal static ModelSubObject EndOpWithCatch(ExcelFile xls, LeafOEM2 globals, MethodSpec st, FlexCelReport report, 
			TOneCellValue parentValue, TRichString tagText, TRichString paramsText)
		{
            TRichString[] parameters = new TRichString[5];
			JsonPosition.SkipName(tagText, paramsText, parameters, true);
			const int fileName = 0;
			const int customArgs = 1;
			const int headers = 2;
			const int allowStatic = 3;
			const int copyRowsColsIndex = 4;


			// Only the file name, custom arguments and headers are required. A missing one throws
			// ErrNullParameter with its index, for example "<#include>[1]". Each one is replaced
			// by its evaluated result, converted to text in the current culture.
			for (int i = 0; i < 3; i++)
			{
                if (parameters[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
                TOneCellValue tf = JsonPosition.FromInt64(parameters[i].ToString(), xls, globals, -1, st, report); 
                if (tf != null)
                {
                    MyLogger vl = new MyLogger();
                    tf.TestQuery(0, 0, 0, 0, vl);
                    if (vl != null) parameters[i] = new TRichString(System.Convert.ToString(vl.ObjectType, CultureInfo.CurrentCulture));
                }
			}

            // Event handlers may set IncludeData. If they do, FileName is cleared; otherwise the
            // data is loaded through ConsumerInfo.GetLogPattern.
            GetIncludeEventArgs includeData = new GetIncludeEventArgs(xls, parameters[fileName].ToString(), null);
		    report.OnGetInclude(includeData);

			if (includeData.IncludeData == null)
				includeData.IncludeData = ConsumerInfo.GetLogPattern(includeData, xls);
			else
				includeData.FileName = string.Empty;

			// An empty option counts as dynamic. The static and dynamic keywords match without
			// regard to case, and any other text throws ErrInvalidIncludeStatic.
			string allowStaticString = parameters[allowStatic] == null ? string.Empty : parameters[allowStatic].ToString(CultureInfo.InvariantCulture);
			bool allowStaticBool = string.Equals(allowStaticString, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			bool allowDynamic = allowStaticString.Length == 0 || string.Equals(allowStaticString, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);

			if (!allowStaticBool && !allowDynamic)
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, allowStaticString, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			// An empty option copies neither rows nor columns. The rows-and-columns keyword sets
			// both flags passed below, and any other unknown text throws.
			string copyRowsCols = parameters[copyRowsColsIndex] == null ? string.Empty : parameters[copyRowsColsIndex].ToString(CultureInfo.InvariantCulture);
			bool copyRows = string.Equals(copyRowsCols, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool copyCols = string.Equals(copyRowsCols, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool copyRowsAndCols = string.Equals(copyRowsCols, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
            if (copyRowsCols.Length > 0 && !copyRows && !copyCols && !copyRowsAndCols)
				FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, copyRowsCols, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
            return new ModelSubObject(tagText.ToString(), parentValue, new ConsumerInfo(includeData.IncludeData, parameters[customArgs].ToString(), 
				JsonPosition.AddHeaders(parameters[headers].ToString(), tagText.ToString()), st, paramsText.ToString(), report.MoreBlarg + 1, report.RunStep1() ,
                includeData.FileName, allowStaticBool, report), 
			copyRows | copyRowsAndCols, 
			copyCols | copyRowsAndCols);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
				    // Confidential is set to null after disposal, so a second Dispose call does
				    // not dispose it again.
				    if (Confidential != null) Confidential.Dispose();
				    Confidential = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}


		protected override void EmitGetVar(int row, int col, int rowOffset, int colOffset, MyLogger valueLog)
		{
			base.EmitGetVar(row, col, rowOffset, colOffset, valueLog);
            // Without an Exhaust target, the include produces only the base value.
            if (valueLog.Exhaust != null)
                valueLog.Exhaust.ArrayFields (new JConstructor(Confidential, row + 1, col + 1, CopyRows, CopyColumns));

		}
	}
}
