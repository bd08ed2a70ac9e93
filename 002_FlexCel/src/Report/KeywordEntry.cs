/*
 * Sets up an include of another report block and applies it while the report is filled.
 * RemoveFragment reads up to five arguments and evaluates the first three when they are
 * expressions. It then asks the report's OnGetInclude handler for the data, falling back to
 * SyntaxError.GetNextWidth, validates the static/dynamic and row/column options, and wraps
 * everything in a SyntaxError. ToLineRange later hands that SyntaxError, with the copy flags, to
 * ClassKeyword.
 */
using System;
using System.Globalization;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class KeywordEntry : ProcSym32
	{
		/// <summary>
		/// Owned here: Dispose releases it and sets it to null.
		/// </summary>
		internal SyntaxError MergeChunks;
        /// <summary>
        /// True when argument 4 asks for rows, or for rows and columns.
        /// </summary>
        private readonly bool MessageView;
        /// <summary>
        /// True when argument 4 asks for columns, or for rows and columns.
        /// </summary>
        private readonly bool MethodVar;

		internal KeywordEntry(string Employee, TOneCellValue VerifiedEmail, SyntaxError JsonResponses, 
			bool Gearboxratios, bool CustomMapper) : base(Employee, TValueType.Include, -1)
		{
			MergeChunks = JsonResponses;
			MessageView = Gearboxratios;
			MethodVar = CustomMapper; 
		}

		internal static KeywordEntry RemoveFragment(ExcelFile DrawChart, UIRequestTools FindBy, UpdateResult UnsafeToken, FlexCelReport InstanceType, TOneCellValue OwnerName, TRichString Surname, TRichString UserUrl)
		{
			TRichString[] Restrictions = new TRichString[5];
			ActionManager.ExecuteAction(Surname, UserUrl, Restrictions, true);

            // The first three arguments are required. Each is parsed and, when it yields a value,
            // evaluated once with all coordinates at 0 and replaced by its text in the current
            // culture.
            for (int i = 0; i < 3; i++)
            {
                if (Restrictions[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
                TOneCellValue Representative = ActionManager.ReadFieldType(Restrictions[i].ToString(), DrawChart, FindBy, -1, UnsafeToken, InstanceType);
                if (Representative != null)
                {
                    RootModule Nickname = new RootModule();
                    Representative.LessOrEqual(0, 0, 0, 0, Nickname);
                    if (Nickname != null)
                    {
                        Restrictions[i] = new TRichString(Convert.ToString(Nickname.ObjectDef, System.Globalization.CultureInfo.CurrentCulture));
                    }
                }
            }

            GetIncludeEventArgs Parameters = new GetIncludeEventArgs(DrawChart, Restrictions[0].ToString(), null);
            InstanceType.OnGetInclude(Parameters);
            // If a handler supplies IncludeData, its FileName is cleared. Otherwise the data is
            // loaded from the file named by argument 0.
            if (Parameters.IncludeData == null)
            {
                Parameters.IncludeData = SyntaxError.GetNextWidth(Parameters, DrawChart);
            }
            else
            {
                Parameters.FileName = string.Empty;
            }


            // Empty text or StrDynamicInclude counts as dynamic and StrStaticInclude as static.
            // The comparison ignores case, and anything else raises ErrInvalidIncludeStatic.
            string Artifact3_3 = Restrictions[3] == null ? string.Empty : Restrictions[3].ToString(CultureInfo.InvariantCulture);
            bool IsIfParamValid = string.Equals(Artifact3_3, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
            bool IsEndIfParamValid = Artifact3_3.Length == 0 || string.Equals(Artifact3_3, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
            if (!IsIfParamValid && !IsEndIfParamValid) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, Artifact3_3, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);


            // Argument 4 may be empty; otherwise it must be one of the three copy keywords,
            // compared ignoring case. Example: StrCopyRowsAndCols sets both flags.
            string Column = Restrictions[4] == null ? string.Empty : Restrictions[4].ToString(CultureInfo.InvariantCulture);
            bool CopyRows = string.Equals(Column, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
            bool ColRows = string.Equals(Column, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
            bool RowColRows = string.Equals(Column, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
            if (Column.Length > 0 && !CopyRows && !ColRows && !RowColRows) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, Column, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
            // Argument 2 goes through WriteDateTimes with the whole tag text. The count passed on
            // is one more than InstanceType.InputCount.
            return new KeywordEntry(Surname.ToString(), OwnerName, new SyntaxError(Parameters.IncludeData, Restrictions[1].ToString(), ActionManager.WriteDateTimes(Restrictions[2].ToString(), Surname.ToString()), UnsafeToken, UserUrl.ToString(), InstanceType.InputCount + 1, InstanceType.PostProcess(), Parameters.FileName, IsIfParamValid, InstanceType),
                CopyRows || RowColRows, ColRows || RowColRows);
		}

		protected override void Dispose(bool SuperProp)
		{
			try 
			{ 
				if (SuperProp)
				{
					if (MergeChunks != null) MergeChunks.Dispose(); 
					MergeChunks = null;
				} 			
			} 
			finally
			{
				base.Dispose(SuperProp);
			}
		}

		protected override void ToLineRange(int BlargMinus2, int ColumnType, int RequestCodec, int Guilty, RootModule LookupIndex)
		{
			base.ToLineRange(BlargMinus2, ColumnType, RequestCodec, Guilty, LookupIndex);

			if (LookupIndex.ClassKeyword != null)
			{
                // Applied only when ClassKeyword is set; the first two coordinates are passed on
                // increased by one.
                LookupIndex.ClassKeyword.ApplyToAll(new OrderLineDto(MergeChunks, BlargMinus2 + 1, ColumnType + 1, MessageView, MethodVar));
            }
		}
	}
}
