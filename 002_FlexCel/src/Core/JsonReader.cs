/*
 * Supplies the accumulation steps for the conditional aggregates. Each class adds matching cells
 * to the shared TValueAndCount in ClearRules, may account for skipped cells in TestAsBoolean or
 * OpenScope, and turns the total into the result in FetchPage. The TableType subclasses give sum,
 * average and count, and the BsonInfo subclasses give the same three plus minimum and maximum. For
 * the BsonInfo subclasses, WriteSingle calls ClearRules during AddField, then OpenScope, then
 * FetchPage. CV_prop evaluates a condition and then only the selected branch, or both branches
 * element by element when the condition is an array.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Sums only numeric cells; the first error among the cells taken is the result.
	/// </summary>
	internal class JsonReader: TableType
	{
        internal JsonReader(int RecordTotal, TParsedTokenKind CustomerPath, TFunctionAndCache ClearSetting) : base(RecordTotal, CustomerPath, ClearSetting) { }

		/// <summary>
		/// Non-numeric cells leave the total unchanged, and Count is never touched.
		/// </summary>
		protected override void ClearRules(double Value, bool CustomNs, ref TValueAndCount Product)
		{
			if (CustomNs)
			{
				Product.Value += Value;
			}
		}

        /// <summary>
        /// Cells the scan did not reach are ignored, since they add nothing to a sum.
        /// </summary>
        protected override void TestAsBoolean(long OriginalMatrix, long AllowEmptyTables, ref TValueAndCount CurrentSplit, SpecBaseBase DateFmts)
        {
        }

        /// <summary>
        /// An error recorded during the scan wins over any partial sum.
        /// </summary>
        protected override object FetchPage(TValueAndCount UriCollection)
		{
			if (UriCollection.InsideGrip) return UriCollection.Custom;
			return UriCollection.Value;
		}
	}

    /// <summary>
    /// Averages the numeric matching cells and checks for a recorded error itself in FetchPage.
    /// </summary>
    internal class LiftedOperator : TableType
	{
        internal LiftedOperator(int AdjustCreateWidth, TParsedTokenKind ContextKeywordMatch, TFunctionAndCache GetException) : base(AdjustCreateWidth, ContextKeywordMatch, GetException) { }


		protected override void ClearRules(double ItemList, bool LogMessages, ref TValueAndCount Point)
		{
			if (LogMessages)
			{
				Point.Value += (double)ItemList;
                // checked makes an overflow of Count throw instead of wrapping around to a
                // negative value.
                Point.Count = checked(Point.Count + 1);
			}
		}

        protected override void TestAsBoolean(long IdBoundaryBias, long RawList, ref TValueAndCount CellMargin, SpecBaseBase FromUnit)
        {
        }


        protected override object FetchPage(TValueAndCount SelectedInsts)
		{
			if (SelectedInsts.InsideGrip) return SelectedInsts.Custom;
			if (SelectedInsts.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0; //Value cannot be zero.

			// Example: the numbers 2, 4 and 9 give Value 15 and Count 3, so the result is 5.
			return SelectedInsts.Value / SelectedInsts.Count;
		}
	}

    internal class TraceModule : TableType
	{
		/// <summary>
		/// Passes a fixed 2 to the base, unlike the other TableType classes, which take that value
		/// from their caller.
		/// </summary>
		internal TraceModule(TParsedTokenKind Rectangle2, TFunctionAndCache HasColor):base(2, Rectangle2, HasColor) {}

		protected override void ClearRules(double Char, bool FrontSlash, ref TValueAndCount MatchDescription)
		{
            // Every matching cell counts, whatever its type; the value itself is ignored.
            MatchDescription.Count = checked(MatchDescription.Count + 1);
		}

        protected override void TestAsBoolean(long MessagesCleared, long ExistingBindField, ref TValueAndCount SimpleColumns, SpecBaseBase ValLink)
        {
            // When the criterion accepts null, ExistingBindField minus MessagesCleared more cells
            // count as matching, so 20 and 12 add 8.
            if (ValLink.RemoveDocument(null))
            {
                SimpleColumns.Count = checked(SimpleColumns.Count + (ExistingBindField - MessagesCleared));
            }
        }

        protected override object FetchPage(TValueAndCount FlushValue)
        {
			// Count is a long and is returned as a double.
			return (double)FlushValue.Count;
		}
	}

    internal class CaseStatement : BsonInfo
	{
        /// <summary>
        /// HttpForm is 1, so one argument lies outside the pairs, and an error found in that range
        /// is returned by WriteSingle before FetchPage runs.
        /// </summary>
        internal CaseStatement(int TableEscape, TParsedTokenKind ADouble105, TFunctionAndCache DataSettings) : base(TableEscape, ADouble105, DataSettings, 1) { }
		
		protected override void ClearRules(double PublishTime, bool FocusParameters, ref TValueAndCount CmdsActions)
		{
			if (FocusParameters)
			{
				CmdsActions.Value += PublishTime;
			}
		}

        protected override void OpenScope(long Size_Aiff, long AgainDefs, ref TValueAndCount Keyshortcuts, int AgainBit, int OutputTypes, ObservedChange SizeConditions)
        {
        }

        protected override object FetchPage(TValueAndCount MediaCallback)
		{
			// No error check is needed here, because WriteSingle already returns any recorded
			// error when HttpForm is 1.
			return MediaCallback.Value;
		}
	}

    /// <summary>
    /// Averages like LiftedOperator, but leaves the error check to WriteSingle.
    /// </summary>
    internal class Assumes : BsonInfo
	{
        internal Assumes(int SeriousUrl, TParsedTokenKind VideoAmbient, TFunctionAndCache BannerRepeat) : base(SeriousUrl, VideoAmbient, BannerRepeat, 1) { }

		protected override void ClearRules(double MaxRow6, bool ManualValue5, ref TValueAndCount OriginColumn3)
		{
			if (ManualValue5)
			{
				OriginColumn3.Value += MaxRow6;
                OriginColumn3.Count = checked(OriginColumn3.Count + 1);
			}
		}

        protected override void OpenScope(long WaitSuspended, long CharHouseNumber, ref TValueAndCount PriceFloat, int HTMLOut, int Indexers, ObservedChange ValConferences)
        {
        }

        protected override object FetchPage(TValueAndCount AsClickOptions)
		{
			// Only numeric matching cells raise Count, so matches that are all text give ErrDiv0.
			if (AsClickOptions.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0; //Value cannot be zero.

			return AsClickOptions.Value / AsClickOptions.Count;
		}
	}
    internal class SassCompiler : BsonInfo
	{
        /// <summary>
        /// HttpForm is 0, so there are only pairs and the first pair's range supplies the cells
        /// counted; errors in it are never returned, since WriteSingle checks errors only when
        /// HttpForm is above zero.
        /// </summary>
        internal SassCompiler(int LinksTriplet, TParsedTokenKind FieldTemp, TFunctionAndCache DateTempList) : base(LinksTriplet, FieldTemp, DateTempList, 0) { }

		protected override void ClearRules(double FrameLayout, bool DefaultClasses, ref TValueAndCount ImageVertical)
		{
            // Every matching cell counts, numeric or not.
            ImageVertical.Count = checked(ImageVertical.Count + 1);
		}

        protected override void OpenScope(long BestStaticTest, long VersionPathMajor4, ref TValueAndCount VectorText, int VoterId0, int URLParserName, ObservedChange PrintSource)
        {
            // When Test3655 holds for a null value at this result position, the cells of the
            // VideoGreeting total that AddField never visited are counted too: a total of 20 with
            // 12 visited adds 8.
            if (Test3655(PrintSource, null, VoterId0, URLParserName))
            {
                VectorText.Count = checked(VectorText.Count + (VersionPathMajor4 - BestStaticTest));
            }
        }

        protected override object FetchPage(TValueAndCount FromFilesCount)
        {
            return (double)FromFilesCount.Count;
        }
	}

    internal class DisposableLazy : BsonInfo
	{
        internal DisposableLazy(int Grandson, TParsedTokenKind ProjectId, TFunctionAndCache CharSpaceBit) : base(Grandson, ProjectId, CharSpaceBit, 1) { }

		protected override void ClearRules(double MenuWin, bool SoundExpires, ref TValueAndCount HrTims)
		{
			if (SoundExpires)
			{
				// Count 0 marks that nothing is stored yet, so the first number is taken whatever
				// its size: 5, 3, 7 leave 3. With no numeric match, Value stays 0.
				if (MenuWin < HrTims.Value || HrTims.Count == 0)
				{
					HrTims.Value = MenuWin; 
					HrTims.Count = 1;
				}
			}
		}

        protected override void OpenScope(long AlphaCameras, long MaxConstraintIndex, ref TValueAndCount FocusDirectory, int TrueFn, int IgResult, ObservedChange NumericFormatNodes)
        {
        }

        protected override object FetchPage(TValueAndCount TopRules)
		{
			return TopRules.Value;
		}
	}

    internal class NestedEnum : BsonInfo
	{
        internal NestedEnum(int OtherForm, TParsedTokenKind NewIndexedColNames, TFunctionAndCache QuoteFile) : base(OtherForm, NewIndexedColNames, QuoteFile, 1) { }

		protected override void ClearRules(double OverrideDivs, bool ServerInstance, ref TValueAndCount Buf)
		{
			if (ServerInstance)
			{
				// Same as DisposableLazy with the comparison reversed, so 5, 3, 7 leave 7.
				if (OverrideDivs > Buf.Value || Buf.Count == 0)
				{
					Buf.Value = OverrideDivs; 
					Buf.Count = 1;
				}
			}
		}

        protected override void OpenScope(long HadTest, long EngineeringNavigationTest, ref TValueAndCount MapName, int AngularCollection, int CrushCount, ObservedChange AfterOutput)
        {
        }

        protected override object FetchPage(TValueAndCount EngineeringNavigationTest4)
		{
			return EngineeringNavigationTest4.Value;
		}
	}

    /// <summary>
    /// Chooses between two branch arguments by a condition; the false branch is optional, and its
    /// absence is handled in ListAreas and BuildEventBus.
    /// </summary>
    internal sealed class CV_prop : TFunctionToken
	{
        internal CV_prop(int DefaultTime, TParsedTokenKind GroupName, TFunctionAndCache ErrorCue) : base(DefaultTime, GroupName, ErrorCue) { }

        internal override object Evaluate(TParsedTokenList UsrInfo, TFormulaCellContext ActGUID, TRangeAggregator SongFileName, TEvalState RetrieveQuery, TEvaluationId XmlInfoSmall)
		{
            // Saves the read position later used for the false branch and skips that branch, then
            // does the same for the true branch, leaving the list at the condition. With only two
            // arguments both positions are equal, but the false one is then never read. A failing
            // Retrieve gives ErrNA.
            int currReader = UsrInfo.AssignTest();
            if (FArgCount > 2)
            {
                if (!UsrInfo.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            }

            int currWriter = UsrInfo.AssignTest();
            if (!UsrInfo.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            object c = UsrInfo.EvaluateNext(ActGUID, RetrieveQuery, XmlInfoSmall);
            if (c is TFlxFormulaErrorValue) return c;

			// An empty condition counts as false.
			if (c == null) c = false;

            object[,] nc;
            // For an array condition, both branches are evaluated and Populate sizes the three
            // arrays; each element then picks from read1 or read2 by its own condition, and an
            // element that does not convert to bool keeps the error from ShowLineMargin.
            if (TParsedToken.IsBaseProperty(c, out nc))
            {
                object reader1 = ListAreas(true, currWriter, currReader, UsrInfo, ActGUID, null, RetrieveQuery, XmlInfoSmall);
                object reader2 = ListAreas(false, currWriter, currReader, UsrInfo, ActGUID, null, RetrieveQuery, XmlInfoSmall);

                object[,] read1 = reader1 as object[,];
                object[,] read2 = reader2 as object[,];
                
                object[,] res;
                TParsedToken.Populate(ref nc, ref read1, ref read2, c, reader1, reader2, out res);
                
                for (int i = 0; i < res.GetLength(0); i++)
                {
                    for (int j = 0; j < res.GetLength(1); j++)
                    {
                        res[i, j] = ShowLineMargin(TParsedToken.EnumDiff(nc, i, j));
                        if (res[i, j] is bool)
                        {
                            if ((bool)res[i, j]) res[i, j] = TParsedToken.EnumDiff(read1, i, j);
                            else res[i, j] = TParsedToken.EnumDiff(read2, i, j);
                        }
                    }
                }
                return TParsedToken.SetFullName(res);
            }

           
            // For a scalar condition, only the chosen branch is evaluated, with the caller's
            // aggregator, which the array path passes as null.
            object boolRes = ShowLineMargin(c);
            if (!(boolRes is bool)) return boolRes;

            return ListAreas((bool)boolRes, currWriter, currReader, UsrInfo, ActGUID, SongFileName, RetrieveQuery, XmlInfoSmall);
		}

        /// <summary>
        /// Follows Evaluate step for step, but evaluates the branches through BuildEventBus.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList RangeSelectionEx, TFormulaCellContext SourcePath, TEvalState CreatorsList, TEvaluationId ApplyDefAttr)
		{
            int currReader = RangeSelectionEx.AssignTest();
            if (FArgCount > 2)
            {
                if (!RangeSelectionEx.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            }

            int currWriter = RangeSelectionEx.AssignTest();
            if (!RangeSelectionEx.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

			object c = RangeSelectionEx.EvaluateNext(SourcePath, CreatorsList, ApplyDefAttr);

            if (c is TFlxFormulaErrorValue) return c;

			if (c == null) c = false;

            object[,] nc;
            if (TParsedToken.IsBaseProperty(c, out nc))
            {
                object reader1 = BuildEventBus(true, currWriter, currReader, RangeSelectionEx, SourcePath, CreatorsList, ApplyDefAttr);
                object reader2 = BuildEventBus(false, currWriter, currReader, RangeSelectionEx, SourcePath, CreatorsList, ApplyDefAttr);

                object[,] read1 = reader1 as object[,];
                object[,] read2 = reader2 as object[,];

                object[,] res;
                TParsedToken.Populate(ref nc, ref read1, ref read2, c, reader1, reader2, out res);

                for (int i = 0; i < res.GetLength(0); i++)
                {
                    for (int j = 0; j < res.GetLength(1); j++)
                    {
                        res[i, j] = ShowLineMargin(TParsedToken.EnumDiff(nc, i, j));
                        if (res[i, j] is bool)
                        {
                            if ((bool)res[i, j]) res[i, j] = TParsedToken.EnumDiff(read1, i, j);
                            else res[i, j] = TParsedToken.EnumDiff(read2, i, j);
                        }
                    }
                }
                return TParsedToken.SetFullName(res);
            }
            

			object boolRes = ShowLineMargin(c);
			if (!(boolRes is bool)) return boolRes;

            return BuildEventBus((bool)boolRes, currWriter, currReader, RangeSelectionEx, SourcePath, CreatorsList, ApplyDefAttr);
		}
        /// <summary>
        /// Errors pass through unchanged, and a value UpdateSeats cannot turn into a bool gives
        /// ErrValue.
        /// </summary>
        internal static object ShowLineMargin(object ShowUsageType)
		{
			if (ShowUsageType is TFlxFormulaErrorValue) return ShowUsageType;
            bool b;
            if (!TParsedToken.UpdateSeats(ShowUsageType, out b)) return TFlxFormulaErrorValue.ErrValue;
			return b;
		}

        /// <summary>
        /// Jumps to the saved position of the chosen branch, evaluates it and restores the position
        /// held on entry, so the list is left where the caller had it. A missing false branch gives
        /// false.
        /// </summary>
        private object ListAreas(bool CanvasWidth, int CellColumn, int MaxVisible, TParsedTokenList SortOptions, TFormulaCellContext ProvideRead, TRangeAggregator ItemType, TEvalState ClassModel, TEvaluationId DefMismatch)
		{
            int cr = SortOptions.AssignTest();
            if (CanvasWidth)
			{
				SortOptions.FillProperties(CellColumn);
				object reader1 = SortOptions.EvaluateNextWith(ProvideRead, ItemType, ClassModel, DefMismatch);
				SortOptions.FillProperties(cr);
				return reader1;
			}

            if (FArgCount < 3) return false;

            SortOptions.FillProperties(MaxVisible);
            object reader2 = SortOptions.EvaluateNextWith(ProvideRead, ItemType, ClassModel, DefMismatch);
            SortOptions.FillProperties(cr);
            return reader2;
		}
        /// <summary>
        /// Uses the same jump and restore as ListAreas, but reads the branch through
        /// TestMonthShift.
        /// </summary>
        private object BuildEventBus(bool DefComments, int MWriters, int ELevel, TParsedTokenList MotionDummySamples, TFormulaCellContext MapStyle, TEvalState PrintRoute, TEvaluationId CaptchaPublicKey)
		{
            int cr = MotionDummySamples.AssignTest();
            if (DefComments)
			{
                MotionDummySamples.FillProperties(MWriters);
				object reader1 = MotionDummySamples.TestMonthShift(MapStyle, PrintRoute, CaptchaPublicKey);
                MotionDummySamples.FillProperties(cr);
				return reader1;
			}

            // A missing false branch is no reference: #N/A, as any value here, so that the caller reads it as a value.
            if (FArgCount < 3) return TFlxFormulaErrorValue.ErrNA;

            MotionDummySamples.FillProperties(ELevel);
            object reader2 = MotionDummySamples.TestMonthShift(MapStyle, PrintRoute, CaptchaPublicKey);
            MotionDummySamples.FillProperties(cr);
            return reader2;
		}

	}
}
