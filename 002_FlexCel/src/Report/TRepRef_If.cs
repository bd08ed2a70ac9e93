/*
 * Holds two conditional references. FuncBuilder takes a condition plus a then value and an else
 * value; at evaluation the condition picks one branch, which is evaluated into the caller's
 * helper. BlowUpModule takes condition and value pairs, picks the value of the first true
 * condition, and yields ErrNA when none is true. Both tell the writer source, when there is one,
 * which condition text was used, and both dispose the cell values they hold.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// This holds a reference to an if function.
	/// </summary>
	internal class FuncBuilder: ReadIndexStats
	{
        /// <summary>
        /// Condition text, given to the writer source together with whether the then branch was
        /// chosen.
        /// </summary>
        private readonly string IsInUse;
        private readonly DialogTrace Responses;
        private readonly TOneCellValue Rolling;
        private readonly TOneCellValue Pause;
		internal FuncBuilder(string IndexFilePath, TOneCellValue Scores, string ChunkNumber, DialogTrace VarianceToken, TOneCellValue BinaryData, TOneCellValue CloseInput): base(IndexFilePath, TValueType.IF, -1)
		{
			this.Responses=VarianceToken;
			this.Rolling=BinaryData;
			this.Pause=CloseInput;
			this.IsInUse=ChunkNumber;
		}

        internal static FuncBuilder ArgumentsAll(ExcelFile WriteCount2, SetterBinder ILRange, int IsSetter, PullOperation ShowToDoList, FlexCelReport UncheckedToken, TOneCellValue WasDisposed, TRichString NewPassword, TRichString SpaRoom15)
		{
			TRichString[] InvalidReason=new TRichString[3];
			RecType.ListTemplates(NewPassword, SpaRoom15, InvalidReason, true);
            
			// Only the condition is required; a missing or blank first part throws ErrMissingArgs.
			if (InvalidReason[0] == null || string.IsNullOrEmpty(InvalidReason[0].ToString().Trim()))
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, NewPassword.ToString());

			// Each branch is parsed with its own copy of IsSetter, so what LengthIs60 writes back
			// for one branch does not reach the other.
			int ActualParams=IsSetter;
			int ActualParams2=IsSetter;

			string ConditionRow=InvalidReason[0].ToString();

            return new FuncBuilder(NewPassword.ToString(), WasDisposed, 
				ConditionRow, 
				new DialogTrace(ConditionRow, WriteCount2, ShowToDoList, UncheckedToken, ILRange), 
                RecType.GetInterceptor(RecType.LengthIs60(WriteCount2, InvalidReason[1], ref ActualParams), WriteCount2, ILRange, ActualParams, ShowToDoList, UncheckedToken), 
                RecType.GetInterceptor(RecType.LengthIs60(WriteCount2, InvalidReason[2], ref ActualParams2), WriteCount2, ILRange, ActualParams2, ShowToDoList, UncheckedToken));

		}


		protected override void  Dispose(bool IsLast)
		{
			try
			{
				// Both branches are disposed only on explicit disposal; base.Dispose always runs
				// through finally.
				if (IsLast)
				{
					if (this.Rolling!=null)this.Rolling.Dispose();
					if (this.Pause!=null)this.Pause.Dispose();
				}
			}
			finally
			{
				base.Dispose (IsLast);
			}
		}

		protected override void  ReadXmlString(int CanPage, int IsRecording, int FooterView, int RawJson, UpdateHelper StartPoint)
		{
			// The base evaluation runs first, and the chosen branch then evaluates into the same
			// helper.
			base.ReadXmlString (CanPage, IsRecording, FooterView, RawJson, StartPoint);
			TOneCellValue CachedEntry=this.AsNormal(CanPage, IsRecording, FooterView, RawJson, StartPoint.WriterSource, StartPoint.ExtraMembers);
			// The writer source may be null; the notice is then skipped but the branch is still
			// evaluated.
			if (StartPoint.WriterSource!=null) StartPoint.WriterSource.Overloaded(this.IsInUse, CachedEntry==this.Rolling);

			CachedEntry.AndTest(CanPage, IsRecording, FooterView, RawJson, StartPoint);
		}

		internal override TOneCellValue AsNormal(int AcceptEncoding, int StringC, int Counter8, int Encyclopedia, ProcessEntry32 MessageVersion, int VimBufferData)
		{
			// A true condition selects the then value; anything else selects the else value.
			if (this.Responses.ScrollToLine(AcceptEncoding, StringC, Counter8, Encyclopedia, MessageVersion, VimBufferData)) return this.Rolling;
			return this.Pause;
		}
	}


    internal class BlowUpModule: ReadIndexStats
    {
        private readonly ColorBgra[] Items;

        internal BlowUpModule(string DatabaseReset, TOneCellValue Schedule, ColorBgra[] TypeUri): base(DatabaseReset, TValueType.IFS ,-1)
        {
            this.Items = TypeUri;
        }

        internal static BlowUpModule AssertRegister(ExcelFile StartCalled, SetterBinder ResponseLength, int Hotels, PullOperation HasBeenSeeked, FlexCelReport ZoomOut, TOneCellValue MapPathsToWeb, TRichString LeftExpression, TRichString ImageFileName)
        {
            var Expressions = new System.Collections.Generic.List<TRichString>();
            RecType.AddPutRoute(LeftExpression, ImageFileName, Expressions);

            // Parameters must come in condition and value pairs. Four parts give two pairs (parts
            // 0 and 2 are conditions, 1 and 3 their values), while one part or five parts throw.
            if (Expressions.Count < 2) 
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, LeftExpression.ToString());

            if (Expressions.Count % 2 != 0) 
                FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, LeftExpression.ToString());

			ColorBgra[] Conditions=new ColorBgra[Expressions.Count/2];
			
			for (int i=0; i<Conditions.Length; i++)
			{
				Conditions[i].MappedStrings = Expressions[i*2].ToString();
                Conditions[i].DbMutex = new DialogTrace(Expressions[i*2].ToString(), StartCalled, HasBeenSeeked, ZoomOut, ResponseLength);
                // Each value is parsed with a fresh copy of Hotels, so pairs do not share what
                // LengthIs60 writes back.
                int ActualParams = Hotels;
                Conditions[i].Invoking = RecType.GetInterceptor(RecType.LengthIs60(StartCalled, Expressions[(i*2)+1], ref ActualParams), StartCalled, ResponseLength, ActualParams, HasBeenSeeked, ZoomOut);
			}

            return new BlowUpModule(LeftExpression.ToString(), MapPathsToWeb, Conditions);
        }	

        protected override void  Dispose(bool RefNum)
        {
            try
            {
                if (RefNum && this.Items != null)
                {
                    // Only the value cell values are disposed; the condition expressions are left
                    // alone.
                    for (int i = 0; i < this.Items.Length; i++)
                    {
                        if (this.Items[i].Invoking != null)
                        {
                            this.Items[i].Invoking.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(RefNum);
            }
        }

        protected override void  ReadXmlString(int EmailHash, int Shortened, int RotationY, int FormKey, UpdateHelper ProcessedItems)
        {
            base.ReadXmlString(EmailHash, Shortened, RotationY, FormKey, ProcessedItems);

            TOneCellValue CachedEntry= this.AsNormal(EmailHash, Shortened, RotationY, FormKey, ProcessedItems.WriterSource, ProcessedItems.ExtraMembers);
            // No condition was true, so the result is ErrNA.
            if (CachedEntry == null)
            {
                ProcessedItems.FdReservedMask = TFlxFormulaErrorValue.ErrNA;
                return;
            }
            CachedEntry.AndTest(EmailHash, Shortened, RotationY, FormKey, ProcessedItems);
        }

        internal override TOneCellValue AsNormal(int ReaderStrategy, int ParsedValue, int NextActionTime, int HasShopVerb, ProcessEntry32 NumberOfFiles, int LastMember)
        {
            // Conditions are tested in order, and the first true one wins even if later ones are
            // also true; its text is reported to the writer source as chosen.
            for (int i = 0; i < this.Items.Length; i++)
            {
                if (this.Items[i].DbMutex.ScrollToLine(ReaderStrategy, ParsedValue, NextActionTime, HasShopVerb, NumberOfFiles, LastMember))
                {
                    if (NumberOfFiles != null)
                        NumberOfFiles.Overloaded(this.Items[i].MappedStrings, true);
                    return this.Items[i].Invoking;
                }
            }
            return null;
        }
    }

}
