/*
 * Looks up one cell in a table found by name and returns its value. GetVersions reads the table
 * name, a row expression, a column expression and an optional fallback. It finds the table by
 * walking the UpdateResult chain, or asks the report for it. ToLineRange evaluates the row and
 * column, converts them to indexes, and returns either the fallback for an out-of-range index or
 * the value from GetChunkBytes.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class Logger: ProcSym32
	{
        [Borrower]
        protected UpdateResult BindingType;
		/// <summary>
		/// DumpRequest holds the row expression (argument 1) and may be null; CodeRVA holds the
		/// column expression (argument 2).
		/// </summary>
		protected ActionQueue CodeRVA, DumpRequest;
        /// <summary>
        /// Optional fallback value (argument 3); null when not given.
        /// </summary>
        private readonly TRichString WholeWord;

        protected Logger(string LineEnd, TOneCellValue HasEndTag, UpdateResult IconSize, ActionQueue NumberReturned, ActionQueue QBitCount, TRichString AbsoluteUrl, TValueType AspectRatio):
            base(LineEnd, AspectRatio, -1)
        {
            BindingType = IconSize;
            CodeRVA = QBitCount;
            DumpRequest = NumberReturned;
            WholeWord = AbsoluteUrl;
        }

		internal static ProcSym32 GetVersions(ExcelFile Web, UIRequestTools PossibleValue, int UseMetadata, TOneCellValue BufferedNodes, TRichString LayerCount, TRichString InstituteFile, UpdateResult NewTab, FlexCelReport LabelCount)
		{
			TRichString[] MailClient = new TRichString[4]; 
			ActionManager.ExecuteAction(LayerCount, InstituteFile, MailClient, true);
			// The first three arguments must exist. After trimming, the table name and column may
			// not be empty, while an empty row turns into a null DumpRequest.
			if (MailClient[0] == null || MailClient[1] == null || MailClient[2] == null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, LayerCount.ToString());

			string SequenceEquality = MailClient[0].ToString().Trim(); 
			string ColumnProperty = MailClient[1].ToString().Trim(); 
			string ColumnKeys = MailClient[2].ToString().Trim(); 
			if (SequenceEquality.Length == 0 || ColumnKeys.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, LayerCount.ToString());

			UpdateResult ControlType = NewTab; 
			// Searches the chain through Desription for a name that matches ignoring case. A match
			// with no JobStore is treated as not found.
			while (ControlType != null && !string.Equals(ControlType.OriginalEvent, SequenceEquality, StringComparison.OrdinalIgnoreCase))
				ControlType = ControlType.Desription;
			if (ControlType == null || ControlType.JobStore == null) 
				ControlType = LabelCount.ExecuteAfter(NewTab, SequenceEquality, (string)LayerCount); 

			ActionQueue ResultActive = (string.IsNullOrEmpty(ColumnProperty)) ? null : new ActionQueue(ColumnProperty, Web, NewTab, LabelCount, PossibleValue);
			ActionQueue Datetime = new ActionQueue(ColumnKeys, Web, NewTab, LabelCount, PossibleValue); 


            return new Logger(Convert.ToString((string)LayerCount, System.Globalization.CultureInfo.CurrentCulture), BufferedNodes, ControlType, ResultActive, Datetime, MailClient[3], TValueType.Aggregate);

		}

        protected override void ToLineRange(int AutoSelect, int KeyUpdates, int HasGet, int SubJoinQuery, RootModule FilterStart)
		{
            FilterStart.Misuse = this.NeedsRelayout; 
            ClassWithArray Picture = BindingType.JobStore;

			// Without a row expression the row comes from JobStore.RelyingParty. A row result that
			// is not a double raises ErrInvalidRow.
			object ValueContainsAny = (DumpRequest == null) ? (double)BindingType.JobStore.RelyingParty : DumpRequest.TestMoveTo(AutoSelect, KeyUpdates, HasGet, SubJoinQuery, FilterStart.StressTest, FilterStart.BadUri);
			if (!(ValueContainsAny is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, FlexCel.Core.ExplainPlan.ResolveForIL(ValueContainsAny));
			// Convert.ToInt32 rounds to nearest, to even on ties: 2.5 gives 2 and 3.5 gives 4.
			int RowIndex = Convert.ToInt32(ValueContainsAny, System.Globalization.CultureInfo.CurrentCulture);
			int ColIndex = -1; 

			object ColumnSpacer = CodeRVA.TestMoveTo(AutoSelect, KeyUpdates, HasGet, SubJoinQuery, FilterStart.StressTest, FilterStart.BadUri);
			// A numeric column result is taken as an index. Any other result is turned into text
			// and resolved by HomogenizeImpl.
			if (ColumnSpacer is double) ColIndex = Convert.ToInt32(ColumnSpacer, System.Globalization.CultureInfo.CurrentCulture);
			else ColIndex = Picture.HomogenizeImpl(FlexCel.Core.ExplainPlan.ResolveForIL(ColumnSpacer)); 

            // The row must be below ReduceFunction, and the column below ConnectionType.
            // Out-of-range indexes give the fallback only when one was supplied; otherwise the
            // lookup is still attempted.
            if (RowIndex < 0 || RowIndex >= Picture.ReduceFunction || ColIndex < 0 || ColIndex >= Picture.ConnectionType)
            {
                if (WholeWord != null)
                {
                    FilterStart.ObjectDef = WholeWord;
                    return;
                }
            }
			FilterStart.ObjectDef = Picture.GetChunkBytes(RowIndex, ColIndex);
		}
    }
}
