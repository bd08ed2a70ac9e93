/*
 * Converts a chart series between its public description (title, values, categories, formats and
 * per-point options) and an internal form, and converts it back. FindInContext fills the fields
 * from a ChartSeries: it stores formulas as parsed expressions and literal values as indexed
 * cells. Replace4 rebuilds a ChartSeries from the same fields, evaluating the stored expressions
 * or expanding the indexed cells into dense arrays. The per-point options are grouped by point
 * index into Tentative, with index -1 meaning the whole series. The other overrides call the base
 * first and then forward the same call to each field that is not null.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	#region ImportExpr
	/// <summary>
	/// Abstract series holder: subclasses supply the series-wide options (TestLocal), the flag
	/// passed to every point's misc options (ValidIfTrue) and handling of the smoothed-lines option
	/// (ClearBundles).
	/// </summary>
	internal abstract class ImportExpr: HealthDTO
	{
		
        /// <summary>
        /// Category part of the series; its BytesRead kind tells whether TimeZoneLabel holds a
        /// formula or literal values.
        /// </summary>
        internal FullInput Indexers;
        
        /// <summary>
        /// Value part of the series; DbgStart tells whether it was set from a formula (true) or
        /// from literal values (false).
        /// </summary>
        internal NormalRequest MiddleName;
        
        internal QSimAssertProb HiRange;
        
        internal SetUpFixture AllGraphs;
        
        /// <summary>
        /// Per-point options collected by TerminatePacks; each entry carries its point index in
        /// GenericWrite.
        /// </summary>
        internal DotChildA Tentative;

protected abstract ChartSeriesOptions TestLocal();
protected abstract bool ValidIfTrue();
protected abstract void ClearBundles(bool RootVisual);


#region ClearTimes
		

		/// <summary>
		/// Fills the fields of ResizePalette from this instance through each field's own copy call.
		/// ResizePalette must be an ImportExpr or the casts throw, and null fields are left
		/// unchanged on the target. Tentative is copied here even though the other forwarding
		/// methods skip it.
		/// </summary>
		public override void ClearTimes(HealthDTO ResizePalette)
		{
			base.ClearTimes(ResizePalette);
            if (Indexers != null) ((ImportExpr) ResizePalette).Indexers = Indexers.GetInnermost();
            if (MiddleName != null) ((ImportExpr) ResizePalette).MiddleName = MiddleName.FindColumn();
            if (HiRange != null) ((ImportExpr) ResizePalette).HiRange = HiRange.ApplyToAll();
            if (AllGraphs != null) ((ImportExpr) ResizePalette).AllGraphs = AllGraphs.Update3D();
            if (Tentative != null) ((ImportExpr) ResizePalette).Tentative = Tentative.GetColorPoints();
		}
		
#endregion ClearTimes
		
#region WriteZero
		internal override void WriteZero(TXlsCellRange LoginLinkText, int ClientMode, int TrackingCommit, CreateBug CallZone)
		{
			base.WriteZero(LoginLinkText, ClientMode, TrackingCommit, CallZone);
            if (Indexers != null) Indexers.WriteEnum(LoginLinkText, ClientMode, TrackingCommit, CallZone);
            if (MiddleName != null) MiddleName.AddToSelf(LoginLinkText, ClientMode, TrackingCommit, CallZone);
            if (HiRange != null) HiRange.CommitAll(LoginLinkText, ClientMode, TrackingCommit, CallZone);
            if (AllGraphs != null) AllGraphs.BuildScript(LoginLinkText, ClientMode, TrackingCommit, CallZone);
		}
#endregion WriteZero

#region MarkTaskTest
		internal override void MarkTaskTest(TXlsCellRange TagCacheData, int IsRemoveOn, int CloseAll, CreateBug IsRecording)
		{
			base.MarkTaskTest(TagCacheData, IsRemoveOn, CloseAll, IsRecording);
            if (Indexers != null) Indexers.HandleLineEnd(TagCacheData, IsRemoveOn, CloseAll, IsRecording);
            if (MiddleName != null) MiddleName.Unless(TagCacheData, IsRemoveOn, CloseAll, IsRecording);
            if (HiRange != null) HiRange.ReadInterfaces(TagCacheData, IsRemoveOn, CloseAll, IsRecording);
            if (AllGraphs != null) AllGraphs.StopTimer(TagCacheData, IsRemoveOn, CloseAll, IsRecording);
		}
#endregion MarkTaskTest

#region GetModuleList
		internal override void GetModuleList(string SpaRoom2, string CausesDirty)
		{
			base.GetModuleList(SpaRoom2, CausesDirty);
            if (Indexers != null) Indexers.CreateChannel(SpaRoom2, CausesDirty);
            if (MiddleName != null) MiddleName.WriteToSync(SpaRoom2, CausesDirty);
            if (HiRange != null) HiRange.CreateTextNode(SpaRoom2, CausesDirty);
            if (AllGraphs != null) AllGraphs.InvokeMember(SpaRoom2, CausesDirty);
		}
#endregion GetModuleList

#region DetectFileType
		internal override void DetectFileType(CreateBug MessageCounter)
		{
			base.DetectFileType(MessageCounter);
            if (Indexers != null) Indexers.BinaryOperator(MessageCounter);
            if (MiddleName != null) MiddleName.DeleteSuccess(MessageCounter);
            if (HiRange != null) HiRange.ToLineRange(MessageCounter);
            if (AllGraphs != null) AllGraphs.IfPost(MessageCounter);
		}
#endregion DetectFileType

#region CreateArray
		internal override void CreateArray()
		{
			base.CreateArray();
            if (Indexers != null) Indexers.ValidateXml();
            if (MiddleName != null) MiddleName.HasMarshalInfo();
            if (HiRange != null) HiRange.GetChangesTo();
            if (AllGraphs != null) AllGraphs.GetLoggerTest();
		}
#endregion CreateArray

#region ParseDocument
		internal override void ParseDocument(int CustomType, int SwitchToken, CreateBug IsUnsafe)
		{
			base.ParseDocument(CustomType, SwitchToken, IsUnsafe);
            if (Indexers != null) Indexers.Inverse(CustomType, SwitchToken, IsUnsafe);
            if (MiddleName != null) MiddleName.NoAreaUrl(CustomType, SwitchToken, IsUnsafe);
            if (HiRange != null) HiRange.NoContinuation(CustomType, SwitchToken, IsUnsafe);
            if (AllGraphs != null) AllGraphs.EmitEquality(CustomType, SwitchToken, IsUnsafe);
		}
#endregion ParseDocument

#region TestFieldName
		internal override bool TestFieldName()
		{
			// Short-circuits: the first part that reports true ends the check, so the parts after
			// it are not asked.
			if (base.TestFieldName()) return true;
            if (Indexers != null && Indexers.OnDismissed()) return true;
            if (MiddleName != null && MiddleName.OnInlineField()) return true;
            if (HiRange != null && HiRange.GetPeopleTest()) return true;
            if (AllGraphs != null && AllGraphs.SetAlgorithmId()) return true;
			return false;
		}
#endregion TestFieldName
		#region Public
		
		/// <summary>
		/// Replaces the title, values and categories from AXFormats. Options and error bars are
		/// handled only by the calls at the end, and the series indexes change only when Counter3
		/// is zero or more.
		/// </summary>
		public override void FindInContext(ExcelFile IsDefType, int IsFromFile, ChartSeries AXFormats, int Counter3)
		{
            // The title is reset first, so a series without a title definition leaves
            // VerticalOffset null and Replace4 writes no title.
            VerticalOffset = null;
		    if (AXFormats.TitleDefinition != null)
            {
                VerticalOffset = new DeniedToHandle();
    		    // Leading spaces are ignored when testing for a formula: " =A1" is parsed as an
    		    // expression, while "Sales" is kept as literal text in MaxDisplaySize.
    		    if (AXFormats.TitleDefinition.Trim().StartsWith("="))
                {
                    VerticalOffset.LoggingName = new QSimAssertProb();
                    VerticalOffset.LoggingName.GlobalMembers = DoInsert(IsDefType, IsFromFile, AXFormats.TitleDefinition);
                }
                else VerticalOffset.MaxDisplaySize = AXFormats.TitleDefinition;
            }

            MiddleName = IsDigit2(IsDefType, IsFromFile, AXFormats.DataDefinition, AXFormats.DataValues, AXFormats.DataFormats);

            // A category definition takes priority over literal category values; with neither,
            // Indexers stays null and no categories are written back.
            Indexers = null;
            if (!string.IsNullOrEmpty(AXFormats.CategoriesDefinition))
			{
				Indexers = new FullInput(CustomProfile2.ClusterSizeCmd);
				Indexers.TimeZoneLabel = new ToolBoxPad();
				((ToolBoxPad)Indexers.TimeZoneLabel).TestFileInput = new AmbrosiaInput();
				Indexers.TimeZoneLabel.GlobalMembers = DoInsert(IsDefType, IsFromFile, AXFormats.CategoriesDefinition);
			}
            else if (AXFormats.CategoriesValues != null)
			{
				// Literal categories accepted by this test are stored as converted cell values
				// (kind IsMap12Bytes); the other branch stores them through Anchor.LoadLayout
				// (kind Inflight). SetEnabled later reads each kind back with a different routine.
				if (StubComposer.OnNextAsync(AXFormats.CategoriesValues))
				{
                    Indexers = new FullInput(CustomProfile2.IsMap12Bytes);
                    Indexers.TimeZoneLabel = new ToolBoxPad();
                    ToolBoxPad gPadWrap = (ToolBoxPad)Indexers.TimeZoneLabel;
                    gPadWrap.TestFileInput = new AmbrosiaInput();
                    // One cell per category value, each tagged with its position, so RunCommandAs
                    // can later rebuild a dense array from them.
                    gPadWrap.TestFileInput.TrampType = new SortTypeFlag[AXFormats.CategoriesValues.Length];
					for (int i = 0; i < AXFormats.CategoriesValues.Length; i++)
					{
						gPadWrap.TestFileInput.TrampType[i] = new SortTypeFlag();
						gPadWrap.TestFileInput.TrampType[i].TitleProperty = i;
						// Values are converted with the workbook's 1904 date setting, so dates are
						// stored as the serial numbers of that date system.
						gPadWrap.TestFileInput.TrampType[i].LeaseLost = TExcelTypes.ConvertToAllowedObject(AXFormats.CategoriesValues[i], IsDefType.OptionsDates1904);
                        // The format goes on the matching category cell; i must be within the
                        // category formats array.
                        if (AXFormats.CategoriesFormats != null && AXFormats.CategoriesFormats.Length > i)
                            gPadWrap.TestFileInput.TrampType[i].DefaultHost = AXFormats.CategoriesFormats[i];
					}
				}
	            else if (AXFormats.CategoriesValues != null)
                {
                    Indexers = new FullInput(CustomProfile2.Inflight);
                    Indexers.TimeZoneLabel = new QSimAssertProb();
                    QSimAssertProb g1DWrap = (QSimAssertProb)Indexers.TimeZoneLabel;
                    g1DWrap.Postfixes = new ParseMaster();
                    g1DWrap.Postfixes.BaseComparer = new TwitterConfig[AXFormats.CategoriesValues.Length];
                    for (int i = 0; i < AXFormats.CategoriesValues.Length; i++)
                    {
                        g1DWrap.Postfixes.BaseComparer[i] = new TwitterConfig();
                        g1DWrap.Postfixes.BaseComparer[i].TexCoords = i;
                        g1DWrap.Postfixes.BaseComparer[i].ReplyAction = Anchor.LoadLayout(AXFormats.CategoriesValues[i]);
					}
				}
			}

			// Per-point and series-wide options are split up here; if Options is null, Tentative
			// keeps its previous value.
			if (AXFormats.Options != null) TerminatePacks(AXFormats.Options);
            SetRegisters(IsDefType, IsFromFile, AXFormats.HorizontalErrorBars, AXFormats.VerticalErrorBars);

			// A negative Counter3 keeps the current series index and number.
			if (Counter3 >= 0)
			{
				Continuous = Counter3;
				CreateIndexes = Counter3;
			}
		}

		/// <summary>
		/// Builds the value part of a series. A non-empty formula wins and sets DbgStart to true.
		/// Otherwise literal values are stored as indexed cells and DbgStart is false. With
		/// neither, the result has an empty cell list and DbgStart is false.
		/// </summary>
		internal static NormalRequest IsDigit2(ExcelFile LeftExpression, int OrderItem, string FavoriteNumber, object[] RotatorParent, string[] EditMode)
		{
			NormalRequest GData = new NormalRequest();
			GData.SnSectionHdr = new ToolBoxPad();
			GData.SnSectionHdr.TestFileInput = new AmbrosiaInput();
			if (!string.IsNullOrEmpty(FavoriteNumber))
			{
				GData.SnSectionHdr.GlobalMembers = DoInsert(LeftExpression, OrderItem, FavoriteNumber);
                GData.DbgStart = true;
			}
			else if (RotatorParent != null)
			{
                GData.DbgStart = false;
                GData.SnSectionHdr.TestFileInput.TrampType = new SortTypeFlag[RotatorParent.Length];
				for (int i = 0; i < RotatorParent.Length; i++)
				{
                    GData.SnSectionHdr.TestFileInput.TrampType[i] = new SortTypeFlag();
                    GData.SnSectionHdr.TestFileInput.TrampType[i].TitleProperty = i;
                    GData.SnSectionHdr.TestFileInput.TrampType[i].LeaseLost = TExcelTypes.ConvertToAllowedObject(RotatorParent[i], LeftExpression.OptionsDates1904);
                    // Only numbers are kept as values: anything that does not convert to a double,
                    // such as text or an error, is stored as 0.0.
                    if (!(GData.SnSectionHdr.TestFileInput.TrampType[i].LeaseLost is double)) GData.SnSectionHdr.TestFileInput.TrampType[i].LeaseLost = 0.0;
                    // Formats are matched by position, and values beyond the end of EditMode get
                    // no format.
                    if (EditMode != null && EditMode.Length > i) GData.SnSectionHdr.TestFileInput.TrampType[i].DefaultHost = EditMode[i];
				}
			}
			return GData;
		}
		#endregion Public
		#region Private
		/// <summary>
		/// Walks the option list once. The key -1 is sent to GetBlobIndex as series-wide options.
		/// Every other key becomes one IconState per point, and Tentative is replaced with those,
		/// even when there are none.
		/// </summary>
		private void TerminatePacks(TSeriesOptionsList MarginSize)
		{
			List<IconState> Walked = new List<IconState>();
			foreach (KeyValuePair<int, ChartSeriesOptions> CurSeriesOptions in MarginSize)
			{
				if (CurSeriesOptions.Value != null)
				{
					if (CurSeriesOptions.Key == -1)
					{
						GetBlobIndex(CurSeriesOptions.Value);
					}
					else
					{
						Walked.Add(new IconState());
                        IconState asbCurPoint = Walked[Walked.Count - 1];

                        // The list key is the point index; LogError later writes the options back
                        // under that same key.
                        asbCurPoint.GenericWrite = CurSeriesOptions.Key;

                        // Delete4 and ReadOffQueue both share CurrentValue through LoadGuidStream,
                        // so fill and line settings end up in one properties object.
                        Delete4(CurSeriesOptions.Value, ref asbCurPoint.CurrentValue);

                        CreateAssembly(CurSeriesOptions.Value, asbCurPoint);
                        ReadOffQueue(CurSeriesOptions.Value, ref asbCurPoint.CurrentValue);
                        MapAliases(CurSeriesOptions.Value, asbCurPoint);
                        CompleteAsync(CurSeriesOptions.Value, ref asbCurPoint.OrderReference);
                        GetStringToken(CurSeriesOptions.Value, asbCurPoint);
					}
				}
			}

			Tentative = new DotChildA();
			Tentative.PackagingWrite = Walked.ToArray();
		}

		/// <summary>
		/// Keeps the fill's invert-if-negative flag, which SignedOut later passes on to
		/// GetTypeName.
		/// </summary>
		private static void CreateAssembly(ChartSeriesOptions AliasToken, IconState Checkin)
		{
			if (AliasToken.FillOptions != null)
			{
				Checkin.BusEvents = AliasToken.FillOptions.InvertNegativeValues;
			}
		}

        /// <summary>
        /// Records the 3D-bubbles flag and passes the smoothed-lines flag to the subclass through
        /// ClearBundles.
        /// </summary>
        private void GetStringToken(ChartSeriesOptions IsArbiter, IconState Dockerfile)
		{
			if (IsArbiter.MiscOptions != null)
			{
				Dockerfile.FnDo6 = IsArbiter.MiscOptions.Bubbles3D;
				
				ClearBundles(IsArbiter.MiscOptions.SmoothedLines);
			}
		}

        /// <summary>
        /// Creates marker settings only when the point has marker options, so OrderReference stays
        /// null otherwise and AboutClicked returns null for it.
        /// </summary>
        protected static void CompleteAsync(ChartSeriesOptions Participant, ref CommonUtil IsMain)
		{
			if (Participant.MarkerOptions != null)
			{
				IsMain = new CommonUtil();

                LoadGuidStream(ref IsMain.T2CommitPos);
                // The first argument of TShapeFill is false only for a TNoFill, so a "no fill"
                // marker is kept as a fill that is switched off rather than dropped.
                if (Participant.MarkerOptions.Fill != null) IsMain.T2CommitPos.DelegateType = new TShapeFill(!(Participant.MarkerOptions.Fill is TNoFill), Participant.MarkerOptions.Fill.Clone());
                if (Participant.MarkerOptions.LineFormat != null && Participant.MarkerOptions.LineFormat.Line != null) IsMain.T2CommitPos.HalfUp = Participant.MarkerOptions.LineFormat.Line.Clone();


                IsMain.DevicesPath = Participant.MarkerOptions.MarkerType;
				// The size is stored divided by 20 and multiplied back by 20 in AboutClicked. A
				// size of 100 is stored as 5 and read back as 100; if MarkerSize is an integer,
				// 110 also reads back as 100.
				IsMain.StartUpTrace = Participant.MarkerOptions.MarkerSize / 20;
                IsMain.JsonData = Participant.MarkerOptions.AutomaticShape;
			}
		}

		private static void MapAliases(ChartSeriesOptions ColonToken, IconState ExecuteId)
		{
			// Zero or negative slice distances are not stored, so RepoDelete stays unset and
			// AsReadFile returns null for that point.
			if (ColonToken.PieOptions != null && ColonToken.PieOptions.SliceDistance > 0)
			{
				ExecuteId.RepoDelete = ColonToken.PieOptions.SliceDistance;
			}
		}

        /// <summary>
        /// Takes only the border line from line options; the properties object is created on demand
        /// so it can be shared with the fill settings.
        /// </summary>
        private static void ReadOffQueue(ChartSeriesOptions Rating, ref TObjectProperties Relatives)
		{
			if (Rating.LineOptions != null)
			{
				LoadGuidStream(ref Relatives);

                if (Rating.LineOptions.Line != null) Relatives.ShapeBorder = Rating.LineOptions.Line.Clone();
			}
		}

        /// <summary>
        /// Copies both the normal fill and the inverted (negative values) fill, each cloned so the
        /// caller's options are not shared.
        /// </summary>
        private static void Delete4(ChartSeriesOptions ValuePlusTwo, ref TObjectProperties ShowEmailIndex)
		{
			if (ValuePlusTwo.FillOptions != null)
			{
				LoadGuidStream(ref ShowEmailIndex);

                if (ValuePlusTwo.FillOptions.InvertedFill != null) ShowEmailIndex.PointerType = ValuePlusTwo.FillOptions.InvertedFill.Clone();
				if (ValuePlusTwo.FillOptions.Fill != null) ShowEmailIndex.DelegateType = ValuePlusTwo.FillOptions.Fill.Clone();
			}
		}
		
		#endregion Private

        /// <summary>
        /// Creates the properties object only when the reference is null. Repeated calls on the
        /// same reference therefore keep what earlier calls stored in it.
        /// </summary>
        public static void LoadGuidStream(ref TObjectProperties WriteState)
		{
		    if (WriteState != null) return;

		    WriteState = new TObjectProperties();
		    WriteState.BindingMap = new TShapeProperties();
		    WriteState.BindingMap.ShapeOptions = new TShapeOptionList();
        }

		/// <summary>
		/// Rebuilds a ChartSeries from the stored fields. IsLinkMetaData controls the definitions
		/// (formula text), TestAnswers controls the evaluated values and formats, and
		/// ErrorImagePath controls the options. Version1 is passed by reference through every
		/// evaluation, so each one can change the flag seen by the ones after it.
		/// </summary>
		public override ChartSeries Replace4(ExcelFile DefaultIntent, XrdsPublisher SegmentsCount, int SeatInfo, bool IsLinkMetaData, bool TestAnswers, bool ErrorImagePath, double DesiredWidth, BotServices RotateCW, bool CustomKeys, int Favorited)
		{
			ChartSeries KindName = new ChartSeries();

            bool Version1 = true;

            if (VerticalOffset != null)
            {
                if (IsLinkMetaData)
                {
				    // A title formula is turned back into text through VerifyCallback; a literal
				    // title is returned unchanged.
				    if (VerticalOffset.LoggingName != null) KindName.TitleDefinition = VerifyCallback(VerticalOffset.LoggingName.GlobalMembers, SegmentsCount, RotateCW);
                    else KindName.TitleDefinition = VerticalOffset.MaxDisplaySize;
                }

                if (TestAnswers)
                {
                    string[] FieldFormats;
                    // Evaluates the title, or takes its literal text, to build TitleValue.
                    object[] FieldValues = GetArrayRank(DefaultIntent, SeatInfo, true, out FieldFormats, ref Version1, CustomKeys);
                    if (FieldValues != null && FieldValues.Length != 0)
                    {
                        System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
                        // The title value is every evaluated cell formatted with its matching
                        // format and joined by single spaces. Cells beyond the end of the format
                        // list use an empty format, so [1, "Q1"] with no formats gives "1 Q1".
                        for (int i = 0; i < FieldValues.Length; i++) 
                        {
                            if (i > 0) sb1.Append(' ');
                            string FFormat = FieldFormats == null || i >= FieldFormats.Length ? string.Empty : FieldFormats[i];

                            TUIColor Color = TUIColor.Empty;
                            sb1.Append((string)TFlxNumberFormat.MatchMethod(FieldValues[i], FFormat, ref Color, DefaultIntent, false, "#######"));
                        }
                        KindName.TitleValue = sb1.ToString();
                    }
                }
            }

            if (MiddleName != null)
			{

                if (IsLinkMetaData && MiddleName.SnSectionHdr != null)
				{
                    // Values that were stored literally have no formula, so their DataDefinition
                    // is written as null.
                    if (MiddleName.DbgStart)
                        KindName.DataDefinition = VerifyCallback(MiddleName.SnSectionHdr.GlobalMembers, SegmentsCount, RotateCW);
                    else KindName.DataDefinition = null;
                }

			    if (TestAnswers)
				{
                    string[] GenCodePreview;
                    bool IsSeriesValues;
                    KindName.DataValues = FindFnFor(MiddleName, DefaultIntent, SeatInfo, true, out GenCodePreview, ref Version1, CustomKeys, out IsSeriesValues);
                    KindName.DataFormats = GenCodePreview;
                    KindName.DataValuesHidden = IsSeriesValues;
                }
			}

			if (Indexers != null)
			{
                if (IsLinkMetaData && Indexers.TimeZoneLabel != null)
                {
					// Kinds built from a formula return their definition text; the two literal
					// kinds return null. Any other kind leaves CategoriesDefinition unset.
					switch(Indexers.BytesRead)
					{
						case CustomProfile2.Border:
						case CustomProfile2.PftNonZero:
						case CustomProfile2.ClusterSizeCmd:
						{
                            KindName.CategoriesDefinition = VerifyCallback(Indexers.TimeZoneLabel.GlobalMembers, SegmentsCount, RotateCW);
						}
                        break;

                        case CustomProfile2.Inflight:
                        case CustomProfile2.IsMap12Bytes:
                        {
                            KindName.CategoriesDefinition = null;
                        }
                        break;
                    }
                }

			    if (TestAnswers)
				{
                    string[] CatFormat;
                    bool IsSeriesValues;
                    // DefaultAnswer keeps Version1 as it was before the first category read, so
                    // the array read on the next call starts from the same flag rather than one
                    // already changed by the first read.
                    bool DefaultAnswer = Version1;
                    KindName.CategoriesValues = (object[])SetEnabled(DefaultIntent, SeatInfo, true, out CatFormat, ref Version1, CustomKeys, out IsSeriesValues, false);
                    KindName.CategoriesFormats = CatFormat;

                    string[] GenCodePreview;
                    // The second read passes true as its last argument to SetEnabled; the Version1
                    // left by the first read decides how PatternHelper shapes the array and its
                    // formats.
                    KindName.CategoriesValuesArray = PatternHelper.LoadFunctions(Version1, SetEnabled(DefaultIntent, SeatInfo, true, out GenCodePreview, ref DefaultAnswer, CustomKeys, out IsSeriesValues, true));
                    KindName.CategoriesFormatsArray = PatternHelper.GetValid(!Version1, KindName.CategoriesValuesArray, GenCodePreview);
                }
			}

			KindName.ChartOptionsIndex = Favorited;
			// checked conversions throw OverflowException if the stored series index or number
			// does not fit in an int.
			KindName.SeriesIndex = checked((int)Continuous);
			KindName.SeriesNumber = checked((int)CreateIndexes);

            if (ErrorImagePath) LogError(KindName.Options);

		    ExtraMetaData(KindName, DefaultIntent, SeatInfo, SegmentsCount, RotateCW);

			return KindName;
		}

        protected virtual void ExtraMetaData(ChartSeries KindName, ExcelFile RememberMe, int TrimTo, XrdsPublisher ItemConverter, BotServices RouteLength)
        {
        }

        protected virtual void SetRegisters(ExcelFile ReferenceList, int CodeString, TChartErrorBars Object2, TChartErrorBars SmtpPort)
        {
        }

		/// <summary>
		/// Writes each stored point's options into IsSuccess under its point index, then the
		/// series-wide options under -1. Points with a negative index, or an index of int.MaxValue
		/// or more, are skipped.
		/// </summary>
		protected void LogError(TSeriesOptionsList IsSuccess)
		{
			if (Tentative != null)
			{
                foreach (IconState ip in Tentative.PackagingWrite)
				{
					if (ip != null && ip.GenericWrite >= 0 && ip.GenericWrite < int.MaxValue)
					{
						IsSuccess[(int)ip.GenericWrite] = SignedOut(ValidIfTrue(), (int)ip.GenericWrite, ip);
					}
				}
			}

			IsSuccess[-1] = TestLocal();
		}

		/// <summary>
		/// Series-wide fill and line settings go to CatchingUp through the same helpers used for
		/// single points, so they share one properties object.
		/// </summary>
		protected virtual void GetBlobIndex(ChartSeriesOptions WarningsCount)
		{
			Delete4(WarningsCount, ref CatchingUp);
			ReadOffQueue(WarningsCount, ref CatchingUp);
		}

		/// <summary>
		/// Puts one point's stored settings back into a ChartSeriesOptions; each part is null when
		/// that kind of option was never set for the point.
		/// </summary>
		private ChartSeriesOptions SignedOut(bool UrlPrefix, int SourceContext, IconState Gearboxratios)
		{
			return ChartSeriesOptions.PeekMessages(SourceContext, GetTypeName(Gearboxratios.CurrentValue, Gearboxratios.BusEvents), ClearData(Gearboxratios.CurrentValue), AsReadFile(Gearboxratios.RepoDelete), 
                AboutClicked(Gearboxratios.OrderReference), GetValue2(UrlPrefix, Gearboxratios), true);
		}

		protected ChartSeriesFillOptions GetTypeName(TObjectProperties BundleState, bool Occupied)
		{
			if (BundleState == null) return null;

            // The third argument is true when the properties have no shape fill, meaning the fill
            // is automatic.
            return new ChartSeriesFillOptions(BundleState.ShapeFill, BundleState.InvertedFill, ReadOver(BundleState.ShapeFill), Occupied);
		}

		private static bool ReadOver(TShapeFill IsInt64)
		{
			return IsInt64 == null;
		}

		private static bool OnKeyUp(TShapeLine LanguageVendor)
		{
			return LanguageVendor == null;
		}

		protected ChartSeriesLineOptions ClearData(TObjectProperties IsOver9000)
		{
			if (IsOver9000 == null) return null;
			// Marks the line as automatic when no border line was stored.
			return new ChartSeriesLineOptions(IsOver9000.ShapeBorder, OnKeyUp(IsOver9000.ShapeBorder));
		}

		protected ChartSeriesPieOptions AsReadFile(long? Departures)
		{
			if (Departures == null) return null;
			// Distances outside 0 to int.MaxValue become 0, so the checked cast cannot overflow
			// here.
			return new ChartSeriesPieOptions(Departures.Value >= 0 && Departures.Value <= int.MaxValue ? checked((int)Departures.Value) : 0);
		}

        protected ChartSeriesMarkerOptions AboutClicked(CommonUtil SubJoinQuery)
        {
            if (SubJoinQuery == null) return null;

            // Missing shape properties give a null border and fill; the two flags below then mark
            // the line and fill as automatic.
            TShapeLine ShapeBorder = SubJoinQuery.T2CommitPos == null ? null : SubJoinQuery.T2CommitPos.ShapeBorder;
            TShapeFill ShapeFill = SubJoinQuery.T2CommitPos == null ? null : SubJoinQuery.T2CommitPos.ShapeFill;
            TFillStyle FillStyle = ShapeFill == null ? null : ShapeFill.FillStyle;


            return new ChartSeriesMarkerOptions(new ChartLineOptions(ShapeBorder), FillStyle, SubJoinQuery.DevicesPath,
                ShapeFill == null || ShapeFill.FillStyle == null, ShapeBorder == null || ShapeBorder.LineStyle == null, checked(SubJoinQuery.StartUpTrace * 20), new TUISize(0, 0), SubJoinQuery.JsonData);
        }

		private ChartSeriesMiscOptions GetValue2(bool MethodFlags, IconState SmallThumbnail)
		{
			return new ChartSeriesMiscOptions(MethodFlags, SmallThumbnail.FnDo6, false);
		}


		/// <summary>
		/// Precondition: VerticalOffset is not null. With a title formula, the formula is
		/// evaluated; otherwise the literal title is returned as a one-element array.
		/// </summary>
		private object[] GetArrayRank(ExcelFile HttpResponse, int MergePolicy, bool CurrentPolicy, out string[] NamingStyle, ref bool DefaultAnswer, bool IgnoredIfNull)
		{
		    NamingStyle = null;

            if (VerticalOffset.LoggingName != null)
            {
                bool FirstRow;
                return (object[])IsIndexValid(VerticalOffset.LoggingName.GlobalMembers, HttpResponse, MergePolicy, CurrentPolicy, ref NamingStyle, false, ref DefaultAnswer, IgnoredIfNull, out FirstRow, false);
            }

            return new object[]{VerticalOffset.MaxDisplaySize};
        }

        /// <summary>
        /// Returns null and clears LayoutNames when there is no expression; otherwise evaluates the
        /// expression through PatternHelper with every flag passed unchanged.
        /// </summary>
        private static object IsIndexValid(Protects InvalidXri, ExcelFile IsEmptyTag, int ShowToDoList, bool ResizeWithGrip, ref string[] RequiredInput, bool HasNamed, ref bool Version1, bool LogsDir, out bool LayoutNames, bool CacheDiscovery)
        {
            LayoutNames = false;
		    if (InvalidXri == null) 
		    {
		        return null;
		    }
            return PatternHelper.CompareBinary(InvalidXri.DarkCyan, IsEmptyTag, ShowToDoList, ResizeWithGrip, ref RequiredInput, HasNamed, ref Version1, LogsDir, out LayoutNames, CacheDiscovery, "");
        }

		/// <summary>
		/// Reads the values of the value part: an evaluated formula when DbgStart is true,
		/// otherwise the stored cells expanded by RunCommandAs. It returns null when the value part
		/// has no data section.
		/// </summary>
		protected static object[] FindFnFor(NormalRequest SystemState, ExcelFile Passwd, int PageEnumerator, bool TextLines, out string[] ReduceFunction, ref bool Sensitive, bool IncrementValue, out bool SubSomething)
		{
			SubSomething = false;
			ReduceFunction = null;
			if (SystemState.SnSectionHdr == null) 
			{
				return null;
			}
            if (SystemState.DbgStart)
				return (object[])IsIndexValid(SystemState.SnSectionHdr.GlobalMembers, Passwd, PageEnumerator, TextLines, ref ReduceFunction, false, ref Sensitive, IncrementValue, out SubSomething, false);
            return RunCommandAs(SystemState.SnSectionHdr.TestFileInput, TextLines, out ReduceFunction);
		}

        /// <summary>
        /// Precondition: Indexers is not null. It picks the reader by category kind: formula kinds
        /// are evaluated, while the two literal kinds are expanded from their stored lists. An
        /// unknown kind, or a missing TimeZoneLabel, returns null.
        /// </summary>
        private object SetEnabled(ExcelFile Afternoon, int ExpectedUser, bool SymDocuments, out string[] EqualValidator, ref bool ParentFolder, bool ReceiveCalls, out bool MarshalInfo, bool IsBsonMinKey)
		{
		    MarshalInfo = false;
		    EqualValidator = null;
		    if (Indexers.TimeZoneLabel == null)
			{
                return null;
			}

			switch(Indexers.BytesRead)
			{
				case CustomProfile2.Border:
				case CustomProfile2.PftNonZero:
				case CustomProfile2.ClusterSizeCmd:
				{
					return IsIndexValid(Indexers.TimeZoneLabel.GlobalMembers, Afternoon, ExpectedUser, SymDocuments, ref EqualValidator, true, ref ParentFolder, ReceiveCalls, out MarshalInfo, IsBsonMinKey);
				}

				case CustomProfile2.Inflight:
				{
                    return BuildNotQuery(((QSimAssertProb)Indexers.TimeZoneLabel).Postfixes, SymDocuments, out EqualValidator);
				}

				case CustomProfile2.IsMap12Bytes:
				{
                    return RunCommandAs(((ToolBoxPad)Indexers.TimeZoneLabel).TestFileInput, SymDocuments, out EqualValidator);
				}
			}
		    return null;
	    }

		/// <summary>
		/// Expands a sparse cell list into a dense array whose length is the last cell's index plus
		/// one. Cells must be in ascending index order. Gaps stay null, so indexes 0 and 2 holding
		/// a and b give [a, null, b].
		/// </summary>
		private static object[] RunCommandAs(AmbrosiaInput WasProcessed, bool IsCancel, out string[] Dispatched)
		{
			Dispatched = null;
			if (WasProcessed.TrampType == null || WasProcessed.TrampType.Length == 0) return null;

		    int j = 0;
		    // The last cell must hold the largest index; otherwise the while loop below runs past
		    // the end of the list.
		    long Count = WasProcessed.TrampType[WasProcessed.TrampType.Length - 1].TitleProperty + 1;
		    object[] Result = new object[Count];

            if (IsCancel) 
            {
                Dispatched = new string[Count];
            }

		    for (int i = 0; i < Count; i++) 
		    {
		        // When formats are requested, every slot, including gaps, gets the list's single
		        // Allocations format.
		        if (Dispatched != null) Dispatched[i] = WasProcessed.Allocations;
		        while(i > WasProcessed.TrampType[j].TitleProperty) j++;

		        if (i < WasProcessed.TrampType[j].TitleProperty) Result[i] = null;
		        else Result[i] = WasProcessed.TrampType[j].LeaseLost;
		    }

		    return Result;
		}

		/// <summary>
		/// Does the same dense expansion as RunCommandAs for categories stored by
		/// Anchor.LoadLayout, but returns no formats.
		/// </summary>
		private object[] BuildNotQuery(ParseMaster ArrivalTime, bool InMainThread, out string[] InternalTcpIp)
		{
			InternalTcpIp = null;
			if (ArrivalTime.BaseComparer == null || ArrivalTime.BaseComparer.Length == 0) return null;

		    int j = 0;
		    long Count = ArrivalTime.BaseComparer[ArrivalTime.BaseComparer.Length - 1].TexCoords + 1;
		    object[] Result = new object[Count];

            for (int i = 0; i < Count; i++) 
		    {
                while(i > ArrivalTime.BaseComparer[j].TexCoords) j++;

                if (i < ArrivalTime.BaseComparer[j].TexCoords) Result[i] = null;
                else Result[i] = ArrivalTime.BaseComparer[j].ReplyAction;
		    }

		    return Result;
		}
		
		/// <summary>
		/// Turns a parsed expression back into formula text; a missing expression gives an empty
		/// string rather than null.
		/// </summary>
		public string VerifyCallback(Protects NavigateToData, XrdsPublisher IsHoisted, BotServices RBracketToken)
		{
            if (NavigateToData != null) return ProactiveState.CutRange(NavigateToData.DarkCyan, 0, 0, IsHoisted, RBracketToken);
			return "";
		}
        
    }
    #endregion ImportExpr}
}
