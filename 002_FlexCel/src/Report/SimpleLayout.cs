/*
 * Three tag handlers act on page layout. SimpleLayout inserts a horizontal page break below the
 * tag's row. ImplMapTable inserts a vertical page break right of the tag's column. ModelValidator
 * reads a percentage and a page scale for automatic page breaks and stores them on the visit
 * context after the base visit. The page breaks are inserted only when the context has a target
 * file, and each handler still runs the base visit.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class SimpleLayout: Migration
	{
        internal SimpleLayout(string dataField, TOneCellValue formulaCell)
            : base(dataField, TValueType.HPageBreak, -1)
		{
		}

		protected override void VisitBinary(int row, int col, int rowOffset, int colOffset, CaseLabel nc)
		{
			if (nc.CorFunction != null)
				nc.CorFunction.InsertHPageBreak(row + 1 + rowOffset, true);
		
			base.VisitBinary(row, col, rowOffset, colOffset, nc);
		}
	}

	internal class ImplMapTable: Migration
	{
        internal ImplMapTable(string dataField, TOneCellValue formulaCell)
            : base(dataField, TValueType.VPageBreak, -1)
		{
		}

		protected override void VisitBinary(int row, int col, int rowOffset, int colOffset, CaseLabel nc)
		{
			if (nc.CorFunction != null)
				nc.CorFunction.InsertVPageBreak(col + 1 + colOffset, true);

			base.VisitBinary(row, col, rowOffset, colOffset, nc);
		}
	}

	internal class ModelValidator: Migration
	{
		#region Private Methods
		private readonly int pageScale;
		private readonly int percent;

		internal ModelValidator(string dataField, TOneCellValue fc, string percentText, string pageScaleText)
            : base(dataField, TValueType.AutoPageBreaks, -1)
		{
            // The defaults are 20 for the percentage and 95 for the page scale.
            percent = ReadPercent(percentText, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
            pageScale = ReadPercent(pageScaleText, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

        /// <summary>
        /// Empty text gives the default. Other text is parsed with the invariant culture and
        /// truncated, so 33.9 becomes 33. Any result outside 0 to 100 throws with the given error
        /// code.
        /// </summary>
        private static int ReadPercent(string value, int defaultValue, FlxErr errorCode)
        {
            int result = -1;
            if (value == null || value.Length == 0)
                result = defaultValue;

            else
            {
                double v = 0;
                if (MainForm.ResolveTypeRef(value, System.Globalization.CultureInfo.InvariantCulture, out v))
                    result = (int)v;
                else
                    FlxMessages.ThrowException(errorCode, value);
            }

            if (result < 0 || result > 100) 
                FlxMessages.ThrowException(errorCode, value);

            return result;
        }

        #endregion

        /// <summary>
        /// The tag accepts at most two arguments. A missing argument is passed on as null, which
        /// ReadPercent replaces with its default.
        /// </summary>
        internal static ModelValidator FetchHostKey(TRichString dataField, TOneCellValue formulaCell, TRichString dataSource)
        {
            List<TRichString> args = new List<TRichString>();
            DenialReason.OnReceiving(dataField, dataSource, args);

            if (args.Count > 2)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, dataField);

            string percentText;
            if (args.Count < 1)
                percentText = null;
            else
                percentText = DtoChildObject.DetachDragDrop(args[0]);

            string pageScaleText;
            if (args.Count < 2)
                pageScaleText = null;
            else
                pageScaleText = DtoChildObject.DetachDragDrop(args[1]);

            return new ModelValidator(dataField.ToString(), formulaCell, percentText, pageScaleText);
        }

		protected override void VisitBinary(int row, int col, int rowOffset, int colOffset, CaseLabel tc)
		{
			base.VisitBinary(row, col, rowOffset, colOffset, tc);
            tc.FirstTimestamp = percent;
            tc.LocaleProperty = pageScale;
		}
	}
}
