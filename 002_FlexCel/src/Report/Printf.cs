/*
 * Implements an include tag that pulls another report section into the current one. GetLanguage
 * parses up to five arguments and lets the report's GetInclude event supply the data, falling back
 * to loading it. It validates the static or dynamic option and the row and column copy option, and
 * wraps everything in a CascadeMode stored in IdxName. At evaluation time the node asks the
 * coordinates object, when present, to record the include with its position and copy flags.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class Printf: ThemeManager
	{
		#region Variables

		internal CascadeMode  IdxName;

        private bool mTrace;
        private bool mApplicationName;
		#endregion

		#region Private
        internal Printf(string DescriptionAssoc, TOneCellValue NumberHint, CascadeMode mCulture, bool StoreIndex, bool RStrClient) : base(DescriptionAssoc, TValueType.Include, -1)
		{
			IdxName = mCulture;

            mTrace = StoreIndex;
            mApplicationName = RStrClient;
		}

        internal static Printf GetLanguage(ExcelFile dBook, MisfireHandler functions, MsfDirectory lStep, FlexCelReport FlexCelReport, TOneCellValue Num, TRichString PathName, TRichString IDField)
		{
            TRichString[] parms = new TRichString[5];
			ErrorDialog.InsertUser(PathName, IDField, parms, true);
			for (int i = 0; i < 3; i++)
			{
                // The first three arguments are required; the error names the missing one by
                // index, e.g. <#include>[1].
                if (parms[i] == (TRichString)null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, new object[]{"<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]"});
                TOneCellValue t = ErrorDialog.FindTypeOrNull(parms[i].ToString(), dBook, functions, -1, lStep, FlexCelReport);
				if (t != null)
				{
					ReaderStrategy ps = new ReaderStrategy();
                    // An argument that parses as an expression is evaluated once, at zero
                    // coordinates, and its result replaces the argument text, formatted with the
                    // current culture.
                    t.TestFindModulo(0, 0, 0, 0, ps);
                    if (ps != null) parms[i] = new TRichString(Convert.ToString(ps.ExternalHttp, CultureInfo.CurrentCulture));
				}
			}

			GetIncludeEventArgs args = new GetIncludeEventArgs(dBook, parms[0].ToString(), null);
			FlexCelReport.OnGetInclude(args);

			// Data supplied by the event handler wins and clears the file name; otherwise the data
			// is loaded through CascadeMode.IsBaseClass.
			if (args.IncludeData == null)
			{
				args.IncludeData = CascadeMode.IsBaseClass(args, dBook);
			}
			else
			{
				args.FileName = string.Empty;
			}

			string mStatic = parms[3] == (TRichString)null? string.Empty : parms[3].ToString(CultureInfo.InvariantCulture);
			bool isStatic = string.Equals(mStatic, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			// An empty fourth argument means dynamic; any text other than the static or dynamic
			// keyword throws.
			bool isDynamic = mStatic.Length == 0 || string.Equals(mStatic, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!isStatic && !isDynamic) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, new object[]{mStatic, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude});
            
			string mCloneJob = parms[4] == (TRichString)null? string.Empty : parms[4].ToString(CultureInfo.InvariantCulture);
			bool isCopyRows = string.Equals(mCloneJob, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool isCopyCols = string.Equals(mCloneJob, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool isCopyRowsAndCols = string.Equals(mCloneJob, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
			// The fifth argument may be empty, meaning neither rows nor columns are copied;
			// otherwise it must be one of the three copy keywords.
			if (mCloneJob.Length > 0 && !isCopyRows && !isCopyCols && !isCopyRowsAndCols) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, new object[]{mCloneJob, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols});

			// The rows-and-columns keyword sets both flags, and the nested section gets one more
			// than the report's SerializedType.
			return new Printf(PathName.ToString(), Num, new CascadeMode(args.IncludeData, parms[1].ToString(), ErrorDialog.CreateFrom(parms[2].ToString(), PathName.ToString()), lStep, IDField.ToString(), FlexCelReport.SerializedType + 1, FlexCelReport.ScalePoint(), args.FileName, isStatic, FlexCelReport), isCopyRows || isCopyRowsAndCols , isCopyCols || isCopyRowsAndCols);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
                    if (IdxName != null) IdxName.Dispose();
					// Clearing the field keeps a repeated Dispose from disposing the include a
					// second time.
					IdxName = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

        protected override void FindPreferred( int mAppDomainConstructionMask,  int mBaseColumnCount,  int mDColKey1,  int mColKey2, ReaderStrategy mDColKey2)
		{
            base.FindPreferred(mAppDomainConstructionMask, mBaseColumnCount, mDColKey1, mColKey2, mDColKey2);

            if (mDColKey2.Coordinates != null)
            {
                // Runs after base evaluation; the position passed is one above both coordinates,
                // and the column flag precedes the row flag in this call.
                mDColKey2.Coordinates.GetRoutes(new BulgeData(IdxName, mAppDomainConstructionMask + 1, mBaseColumnCount + 1, mApplicationName, mTrace));
            }
		}
	}
}
