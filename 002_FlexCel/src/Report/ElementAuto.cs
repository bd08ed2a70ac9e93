/*
 * Computes a sum, average, maximum, minimum or count over the rows of a detail dataset. RegexRange
 * splits the tag into up to four parts (aggregate kind, dataset and column, an optional per-row
 * value expression and an optional row filter) and resolves the dataset. When there is neither an
 * expression nor a filter, ReadXmlString first tries the dataset's own aggregate. Otherwise it
 * walks every row, using the base class to filter and read each value, and folds the numbers into
 * a running total or extreme.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Represents an aggregate in a datarow.
	/// </summary>
	internal class ElementAuto: AlwaysTrue
	{
		private readonly TAggregateType MemberFinder;
		private object TransactionId;
		private bool CoreService;
		/// <summary>
		/// The workbook's 1904 date option, passed to the number conversion of each row value.
		/// </summary>
		private readonly bool MockFactory;

		private ElementAuto (string BundleState, TOneCellValue MiddleName, PullOperation AssetsDir, int TypeKeyword, DialogTrace StringB, DialogTrace OpeningBracket, string BookPrice, TAggregateType SourceFooValue, TValueType ObjectIdValue, bool IsCLSCompliant):base(BundleState, MiddleName, AssetsDir, TypeKeyword, StringB, OpeningBracket, BookPrice, ObjectIdValue)
		{
			this.MemberFinder = SourceFooValue;
			this.MockFactory = IsCLSCompliant;
		}

		internal static ReadIndexStats RegexRange(ExcelFile EventBus, SetterBinder HttpEndPoint, int  IsMetaData, TOneCellValue DeleteLayer, TRichString FromFormat, TRichString MergePolicy, PullOperation BuilderStack, FlexCelReport ReportedError)
		{
			TRichString[] InvalidReason=new TRichString[4];
			RecType.ListTemplates(FromFormat, MergePolicy, InvalidReason, true);
			TAggregateType TAggregateType=GetViewSource(FlexCel.Core.Logger.MakeResult(InvalidReason[0]));

			// The second part is split into a dataset name and a column name; the last argument
			// tells HandleTake whether a third part exists.
			OrderStatusDto.HandleTake(InvalidReason[1], out string AggregatedDataset, out string ColumnResult, out TRichString ColumnError, InvalidReason[2] != null);

			PullOperation DetailSet=ReportedError.BeforeScenario(BuilderStack, AggregatedDataset, (string)FromFormat);


			DialogTrace FilterExp=null;
			// The third part, when not blank, becomes the per-row value expression; the base
			// class's SaveChanges evaluates it instead of reading a column.
			if (InvalidReason[2] != null && InvalidReason[2].ToString().Trim().Length>0)
			{
				FilterExp=new DialogTrace(InvalidReason[2].ToString(),EventBus, DetailSet, ReportedError, HttpEndPoint);
			}

			DialogTrace FdDimCaption=null;
			// The fourth part, when not blank, becomes the row filter checked by ValidateBytes; a
			// row whose filter gives false is skipped.
			if (InvalidReason[3] != null && InvalidReason[3].ToString().Trim().Length > 0)
			{
				FdDimCaption=new DialogTrace(InvalidReason[3].ToString(),EventBus, DetailSet, ReportedError, HttpEndPoint);
			}


			// With a per-row expression no column is read, so the index stays -1.
			int FieldIndex=-1;
			if (FilterExp==null)
				FieldIndex=DetailSet.ModeKind.ReadKey(ColumnResult);

			return new ElementAuto(Convert.ToString((string)FromFormat, CultureInfo.CurrentCulture), DeleteLayer, 
				DetailSet, FieldIndex, 
				FilterExp, FdDimCaption, FlexCel.Core.Logger.MakeResult(InvalidReason[2]), TAggregateType, TValueType.Aggregate, EventBus.OptionsDates1904);
		}

		private static TAggregateType GetViewSource(string Pixels)
		{
			// The kind is matched case-insensitively against the five aggregate names; anything
			// else throws ErrInvalidAggParameter.
			if (string.Equals(Pixels,ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
			if (string.Equals(Pixels,ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
			if (string.Equals(Pixels,ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
			if (string.Equals(Pixels,ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
			if (string.Equals(Pixels,ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Count;

			FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, FlexCel.Core.Logger.MakeResult(Pixels));
			return TAggregateType.Sum;
		}
		protected override void  ReadXmlString(int  XaBaseOffset, int  LotusFormattingInfo, int  OptionFlags, int  TextWatermark, UpdateHelper TabIndex)
		{
			// Set before any branch so every return path tags the result with this reference.
			TabIndex.NodeFactory=this.LockSlim;
			if(this.GetState())
			{
				TabIndex.FdReservedMask=this.TransactionId;
				return;
			}
			EventModel CachedReader = this.RelativeUri.ModeKind;

            // Without an expression or a filter, the dataset may compute the aggregate itself over
            // the shifted column. When GeoIntersects returns true, its value is used and no rows
            // are walked.
            if(this.Contexts==null && this.TheData==null && CachedReader.GeoIntersects(this.MemberFinder, this.ValidateSecond(TabIndex), out object HitTest))
            {
                TabIndex.FdReservedMask=HitTest;
                OverrideMethod(TabIndex.FdReservedMask);
                return;
            }

			double Aggregate=0;
			CachedReader.MinimiseClick();
			CachedReader.FindError();
			int Count=0;
			bool FirstRowProcessed=true;
			// The loop ends when ContainsDate returns true. NestedGenerics in the finally block
			// runs after every row, including rows left through continue or through the ErrNum
			// return.
			while(!CachedReader.ContainsDate())
			{
                try
                {
                    if (this.ValidateBytes(CachedReader, XaBaseOffset, LotusFormattingInfo, OptionFlags, TextWatermark, TabIndex))
                        continue;
                    // Rows skipped by the filter are not counted, and neither are rows with an
                    // empty value, so they do not lower an average.
                    double Work = 0;
                    if (this.MemberFinder != TAggregateType.Count)
                    {
                        object o = this.SaveChanges(CachedReader, XaBaseOffset, LotusFormattingInfo, OptionFlags, TextWatermark, TabIndex);
                        if (FlexCel.Core.Address.WriteAclRoles(o)) continue;

                        // A value that does not convert to a number stops the whole aggregate with
                        // ErrNum.
                        if (!ConvCast.CreateMessage(o, out Work, this.MockFactory))
                        {
                            TabIndex.FdReservedMask = TFlxFormulaErrorValue.ErrNum;
                            return;
                        }
                    }
                    // Count includes only rows that passed the filter and, for every kind but
                    // Count, had a non-skipped numeric value; it is the divisor for Average.
                    Count++;
                    switch (this.MemberFinder)
                    {
                        case TAggregateType.Count:
                            Aggregate++;
                            break;

                        case TAggregateType.Sum:
                        case TAggregateType.Average:
                            Aggregate += Work;
                            break;

                        case TAggregateType.Min:
                            // The first counted row seeds Min and Max so the starting zero never
                            // wins; for 3, 7, 5, Min gives 3 and Max gives 7.
                            if (FirstRowProcessed)
                            {
                                Aggregate = Work;
                                FirstRowProcessed = false;
                            }
                            if (Work < Aggregate)
                                Aggregate = Work;
                            break;

                        case TAggregateType.Max:
                            if (FirstRowProcessed)
                            {
                                Aggregate = Work;
                                FirstRowProcessed = false;
                            }
                            if (Work > Aggregate)
                                Aggregate = Work;
                            break;
                    }
                }
                finally
                {
                    CachedReader.NestedGenerics(); //if we skip a record just continue with the next one
                }
			}
			// Average divides the sum by Count, so 3, 7, 5 give 15 / 3 = 5. With no counted rows
			// it returns ErrDiv0 instead.
			if(this.MemberFinder==TAggregateType.Average)
                if (Count <= 0)
                {
                    TabIndex.FdReservedMask = TFlxFormulaErrorValue.ErrDiv0;
                    OverrideMethod(TabIndex.FdReservedMask);
                    return;
                }
                else
                	Aggregate/=Count;
			TabIndex.FdReservedMask=Aggregate;
			OverrideMethod(TabIndex.FdReservedMask);
		}
		private bool GetState ()
		{ return false; }
		private void OverrideMethod (object IsConnected)
		{
			this.TransactionId=IsConnected; this.CoreService=true; }
	}
}
