/*
 * Lays out and draws the text of a cell in three stages: measuring it into lines, placing each
 * line's origin for the alignment and rotation angle, then painting each line on the canvas.
 * IsEmptyColor fills the line list, the total size and per-line offsets. FixRootDest turns the
 * lines into X and Y arrays plus a bounding box, taking TestFindNulls at angle 0 and Start2
 * otherwise, and ScanGetter can move that box and both arrays together. WriteOperand takes the
 * lines, offsets and X and Y arrays and draws each line, word by word through ColumnInt64 or whole
 * through GetColorBgra. Each TypedValue line carries its text, width and height in Determiner,
 * Postion and RawString, and every stage reads these.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
internal static class CV_EXPROCFLAGS
	{


		/// <summary>
		/// Computes the overlap of two rectangles as the larger left and top and the smaller right
		/// and bottom. It returns true only when that overlap is more than 0.001 wide and tall. For
		/// example, spans 0 to 10 and 9.9995 to 20 overlap by 0.0005, so the result is false even
		/// though MergeData is set. Touching rectangles give a zero-size MergeData and disjoint
		/// ones an inverted MergeData, and both return false.
		/// </summary>
		private static bool HandleWhere(TUIRectangle KeySection, TUIRectangle EventStore, out TUIRectangle MergeData)
		{
			MergeData = TUIRectangle.FromLTRB(Math.Max(KeySection.Left, EventStore.Left), Math.Max(KeySection.Top, EventStore.Top), Math.Min(KeySection.Right, EventStore.Right), Math.Min(KeySection.Bottom, EventStore.Bottom));
			return MergeData.Left < MergeData.Right - 0.001 && MergeData.Top < MergeData.Bottom - 0.001;
		}

		/// <summary>
		/// Converts an Excel color to a drawing color for this workbook, passing Colors.Black as
		/// the second argument of ToColor. Each rich-text run's brush is made from its result.
		/// </summary>
		private static TUIColor TestGreyscale(ExcelFile RequiredColumn, TExcelColor ArchOpan)
		{
			return ArchOpan.ToColor(RequiredColumn, Colors.Black);
		}

		/// <summary>
		/// Scans the text until PdbWriter.Route4 gives a character a code of 6 or less, and skips
		/// characters with higher codes. An empty string, or one made only of higher codes, gives
		/// false. FixRootDest passes this result on as the ManagerType flag of TestFindNulls.
		/// </summary>
		internal static bool VisitPredicate(string LinkFile)
		{
			for (int TrunkParameters = 0; TrunkParameters < LinkFile.Length; TrunkParameters++)
			{
				sbyte PathType = PdbWriter.Route4(LinkFile[TrunkParameters]);
				if (PathType <= 2) return false; //No path type assigned
				if (PathType <= 6) return true; //No checks after Path Type found.
			}
			return false;
		}

		/// <summary>
		/// Returns the text unchanged when the flag is off, when the text is null or when it has
		/// fewer than 2 characters. Otherwise it runs the text through KeepCursor on a SpinFunction
		/// built with 8, because DefMissingValue is always 0.
		/// </summary>
		internal static TRichString NextResult(TRichString FieldValues, bool LabelPosition, TFlxReadingOrder ChildOrder)
		{
			if (!LabelPosition || FieldValues == null || FieldValues.Length < 2) return FieldValues;
			int DefMissingValue = 0;
			SpinFunction HttpExecuting = new SpinFunction(DefMissingValue + 8);

			string SubCategoryTree = HttpExecuting.KeepCursor(FieldValues.Value);
			// When KeepCursor changes nothing, the original instance is returned, so its rich-text
			// runs are kept. A changed string comes back as a plain TRichString with no runs.
			if (string.Equals(FieldValues.Value, SubCategoryTree, StringComparison.Ordinal)) return FieldValues;
			return new TRichString(SubCategoryTree);
		}


		/// <summary>
		/// Reorders the characters of a single-line string through PdbWriter and returns the
		/// result. The original instance is returned when the order is unchanged. The same early
		/// exits as NextResult apply: flag off, null text, or fewer than 2 characters.
		/// </summary>
		internal static TRichString OnTimerElapsed(TRichString SiloField, bool CoreType, TFlxReadingOrder Include)
		{
			if (!CoreType || SiloField == null || SiloField.Length < 2) return SiloField;

			sbyte OverrideType = -1;
			// Context maps to -1, LeftToRight to 0 and RightToLeft to 1. Any other reading order
			// keeps the initial -1.
			switch (Include)
			{
				case TFlxReadingOrder.Context:
					OverrideType = -1;
					break;
				case TFlxReadingOrder.LeftToRight:
					OverrideType = 0;
					break;
				case TFlxReadingOrder.RightToLeft:
					OverrideType = 1;
					break;
			}

			PdbWriter FieldOutput = new PdbWriter(SiloField.Value, OverrideType);
			// The whole text is given to PdbWriter as one line, whose length is the only entry of
			// this array.
			int[] NestedClasses = new int[] { SiloField.Length };

			int[] FormatData = FieldOutput.GetOrDefault(NestedClasses);

			//change the string.
			bool ParentReference = true;
			// FormatData[i] is the source index for output position i. If every entry equals its
			// own index, the order is unchanged and the original text, runs included, is returned.
			for (int MethodXComment = 0; MethodXComment < FormatData.Length; MethodXComment++)
			{
				if (FormatData[MethodXComment] != MethodXComment)
				{
					ParentReference = false;
					break;
				}
			}
			if (ParentReference) return SiloField;

			// Builds the reordered text; for example, FormatData {2, 1, 0} on "abc" gives "cba".
			// The new TRichString is plain, so any font runs of the input are lost.
			char[] FromSimpleType = new char[FormatData.Length];
			for (int CharIndex = 0; CharIndex < FromSimpleType.Length; CharIndex++)
			{
				FromSimpleType[CharIndex] = SiloField[FormatData[CharIndex]];
			}

			return new TRichString(new string(FromSimpleType));
		}


        /// <summary>
        /// Moves the rectangle by (RootStream, StartTypes) and adds the same offsets to every X in
        /// UnStatusMethod and every Y in LoadAnd4Byte. This keeps a box and the line origins placed
        /// in it consistent. LoadAnd4Byte must be at least as long as UnStatusMethod, because the
        /// loop runs over UnStatusMethod's length.
        /// </summary>
        internal static void ScanGetter(ref TUIRectangle UnPadded, double[] UnStatusMethod, double[] LoadAnd4Byte, double RootStream, double StartTypes)
        {
            UnPadded.Offset(RootStream, StartTypes);
            for (int TypeTest = 0; TypeTest < UnStatusMethod.Length; TypeTest++)
            {
                UnStatusMethod[TypeTest] += RootStream;
                LoadAnd4Byte[TypeTest] += StartTypes;
            }
        }

        /// <summary>
        /// Returns the width available to a line inside the rectangle, given the margin
        /// RequestBase, the angle RiterateNext in degrees and the line height DetailAppName. At
        /// angle 0 it is the width minus both margins. When rotated, it is the height minus both
        /// margins, less the line height times the cosine, divided by the absolute sine. For height
        /// 100, margin 2 and line height 12, 90 degrees gives about 96 / 1 = 96, and 30 degrees
        /// gives (96 - 10.39) / 0.5 = 171.2.
        /// </summary>
        private static double PopulateStream(ref TUIRectangle AddTypeSymbol, double RequestBase, double RiterateNext, double DetailAppName)
        {
            if (RiterateNext == 0) return AddTypeSymbol.Right - AddTypeSymbol.Left - 2 * RequestBase;
            double TotalActive = Math.Sin(RiterateNext * Math.PI / 180);
            double MappedLink = Math.Cos(RiterateNext * Math.PI / 180);

            return (AddTypeSymbol.Height - 2 * RequestBase - DetailAppName * MappedLink) / Math.Abs(TotalActive);
        }

        /// <summary>
        /// Measures the text and fills three outputs: the total size, the line list and a list of
        /// per-line offsets. With IsPrimary or IsArray set, the text goes to VDirTool.IsReachable
        /// together with the available width. Otherwise the whole text becomes a single line.
        /// </summary>
        internal static void IsEmptyColor(AlbumCase SecNode, CorMethodAttr Dao, double CorAppDomain, TUIRectangle AllocMode, double UriKey, bool IsPrimary, double NamesProperty, bool IsArray, TRichString ACLResourcesRequired, TUIFont AnalyzeValue, TAdaptativeFormats CorType, out TUISize DbAcType, out TokenElement FlushInterval, out ServiceBuilder SketchTokenSize)
        {
            double NamePostion;
            DbAcType = new TUISize(0, 0);
            FlushInterval = new TokenElement();
            SketchTokenSize = new ServiceBuilder();

            double ProtectedType;
            if (IsPrimary || IsArray)
			{
                double RemainProperty;
                // Only the height of "M" is measured here. It serves as the line height that
                // PopulateStream uses for a rotated box, before the text itself goes to
                // VDirTool.IsReachable.
                double CurrentValue = VDirTool.AddAsMaster(SecNode, Dao, CorAppDomain, AnalyzeValue, new TRichString("M"), out RemainProperty).Height;
                NamePostion = PopulateStream(ref AllocMode, UriKey, NamesProperty, CurrentValue);

                VDirTool.IsReachable(SecNode, Dao, CorAppDomain, ACLResourcesRequired, AnalyzeValue, NamePostion, FlushInterval, out DbAcType, IsArray, SketchTokenSize, CorType);
            }
            else
            {

                // In the single-line case the line keeps the whole rich text. After measuring, its
                // width and height are stored on it as Postion and RawString, and the value
                // returned in ProtectedType becomes the only offset.
                FlushInterval.Add(new TypedValue(ACLResourcesRequired, false, 0, 0, CorType));
                ProtectedType = 0;
                DbAcType = VDirTool.AddAsMaster(SecNode, Dao, CorAppDomain, AnalyzeValue, ACLResourcesRequired, out ProtectedType);
                FlushInterval[0].Postion = DbAcType.Width;
                FlushInterval[0].RawString = DbAcType.Height;
                NamePostion = PopulateStream(ref AllocMode, UriKey, NamesProperty, DbAcType.Height);

                SketchTokenSize.Add(ProtectedType);

            }

            // When the format has a WildcardPos of 0 or more, the available width shrinks by two
            // more margins. Only without IsArray is the text then widened by DocumentQuery. The
            // width passed to IsReachable above is the one from before this reduction.
            if (CorType != null && CorType.WildcardPos >= 0)
            {
                NamePostion = NamePostion - 2 * UriKey;
                if (!IsArray)
				{
					DocumentQuery(SecNode, Dao, CorAppDomain, AnalyzeValue, NamePostion, FlushInterval, ref DbAcType);
                }
            }
        }
        /// <summary>
        /// Finds the first line whose FireMethod has a WildcardPos of 0 or more and hands it to
        /// TransEnd with the available width BaseIdentity. A line with null text or rich-text runs,
        /// reached up to and including the match, ends the method with no change. A list with no
        /// matching line also changes nothing.
        /// </summary>
        private static void DocumentQuery(AlbumCase ExcludeSite, CorMethodAttr ContentKey, double QuerySearch, TUIFont IdentityContent, double BaseIdentity, TokenElement FieldTask, ref TUISize ErrorSizes)
        {
            TypedValue TargetProvider = null;
            foreach (TypedValue CytologyComputer in FieldTask)
			{
                if (CytologyComputer.Determiner == null || CytologyComputer.Determiner.RTFRunCount > 0) return;
                if (CytologyComputer.FireMethod != null && CytologyComputer.FireMethod.WildcardPos >= 0)
                {
                    TargetProvider = CytologyComputer;
                    break;
                }
            }
            if (TargetProvider == null) return;

            TransEnd(ExcludeSite, ContentKey, QuerySearch, IdentityContent, BaseIdentity, ref ErrorSizes, TargetProvider);
        }

        /// <summary>
        /// Repeats the character at WildcardPos as many times as fits. The unit at that position is
        /// first taken out. Copies are then inserted one at a time while the measured width stays
        /// below DoNotWriteBom, and the last text that fit replaces the line's text.
        /// </summary>
        internal static void TransEnd(AlbumCase GenericAssembly, CorMethodAttr HandleLogin, double FormValue, TUIFont KeyScores, double DoNotWriteBom, ref TUISize FlushErrors, TypedValue HandlerType)
        {
            if (HandlerType == null || HandlerType.FireMethod == null) return;
            int OnShutdown = HandlerType.FireMethod.WildcardPos;
            if (OnShutdown < 0) return;

            string FlowSegment = HandlerType.Determiner.ToString();

            // The unit is one character, or two when CacheManager.LookupAlias is true at that
            // position and a next character exists.
            string HandleMapping = string.Empty + FlowSegment[OnShutdown];
            if (CacheManager.LookupAlias(FlowSegment, OnShutdown) && OnShutdown + 1 < FlowSegment.Length) HandleMapping = HandleMapping + FlowSegment[OnShutdown + 1];
            string FirstInstance = FlowSegment;

            FlowSegment = FlowSegment.Remove(OnShutdown, HandleMapping.Length); 
            string DecimalValue = FlowSegment; 

            // Trace with limit 50 and widths 20, 26, 32, 38, 44 and 50 for 0 to 5 copies. Each
            // width below 50 is recorded and one more copy inserted, so the loop ends on 50,
            // leaving 4 copies and width 44. If even the text with no copy measures 50 or more,
            // the unit is dropped and the old width Postion is kept.
            double ModFinished;
			double FormData = HandlerType.Postion;
			int WriterFor = 0;
			do
			{
				//slow, but we need to keep FlowSegment in the same form that will be assigned to HandlerType.Determiner.
				double RawData;
				ModFinished = VDirTool.AddAsMaster(GenericAssembly, HandleLogin, FormValue, KeyScores, new TRichString(FlowSegment), out RawData).Width;
				if (ModFinished < DoNotWriteBom)
				{
					DecimalValue = FlowSegment;
					FormData = ModFinished;
					FlowSegment = FlowSegment.Insert(OnShutdown, HandleMapping);
				}
                // The loop stops after at most 1001 measurements. This bounds it when added copies
                // never reach the limit, such as a unit that measures zero wide.
                WriterFor++;
                if (WriterFor > 1000) break;
			}
			while (ModFinished < DoNotWriteBom);
            
			HandlerType.Determiner = new TRichString(DecimalValue);
			// FireMethod is told how much the text changed at that position: ContainsAll when the
			// text got shorter, ParseSpecs when it got longer. For example, "ab*c" with the unit
			// at 2 that ends as "ab****c" grows by 3, so ParseSpecs(2, 3) is called.
			if (FirstInstance.Length > DecimalValue.Length) HandlerType.FireMethod.ContainsAll(OnShutdown, FirstInstance.Length - DecimalValue.Length);
			if (FirstInstance.Length < DecimalValue.Length) HandlerType.FireMethod.ParseSpecs(OnShutdown, DecimalValue.Length - FirstInstance.Length);
            HandlerType.Postion = FormData;
            // The overall size only widens here; it never shrinks when the line got narrower.
            if( FlushErrors.Width < FormData) FlushErrors.Width = FormData;
        }


        /// <summary>
        /// Places every line by allocating one X and one Y per line, then taking the angle-0 path
        /// in TestFindNulls or the rotated path in Start2, and returns the text's bounding box.
        /// Vertically justified or distributed text uses a factor of 1 instead of Path. The
        /// horizontal alignment is passed by reference only to TestFindNulls, so only that path can
        /// change it for the caller.
        /// </summary>
        internal static TUIRectangle FixRootDest(out double[] UnStats, out double[] MappedLinks, TRichString DescribeKeyword, HttpEntity SourceState, ref ErrorCodes IsDeferred, double NewTubeClass, double HandlerCountry, TUIRectangle ResourceValue, double InternalPath, TUISize ACLTypeMethod, bool NotAlone, bool ForceField, double StreamProperty, double SessionState, TokenElement UpdateHandling, double Path, TVFlxAlignment TypePost)
        {
            double AlignText = (TypePost == TVFlxAlignment.distributed || TypePost == TVFlxAlignment.justify) ? 1 : Path;
            // The result of this character scan is given to TestFindNulls as ManagerType.
            bool FormFound = VisitPredicate(DescribeKeyword.ToString());

            UnStats = new double[UpdateHandling.Count];
            MappedLinks = new double[UpdateHandling.Count];

            if (HandlerCountry == 0) return TestFindNulls(UnStats, MappedLinks, SourceState, ref IsDeferred, NewTubeClass, ref ResourceValue, InternalPath, ref ACLTypeMethod, NotAlone, ForceField, FormFound, UpdateHandling, AlignText);

            return Start2(UnStats, MappedLinks, SourceState, IsDeferred, HandlerCountry, ref ResourceValue, InternalPath, NotAlone, StreamProperty, SessionState, UpdateHandling, AlignText);
        }


        /// <summary>
        /// Places lines for angle 0. Each Y is the block's start, plus the scaled heights of the
        /// lines above, plus the line's own height. Each X depends on the horizontal alignment. The
        /// returned box spans from the smallest X, with the measured width and the block height.
        /// </summary>
        private static TUIRectangle TestFindNulls(double[] HandleType, double[] ConsumingRandom, HttpEntity Reputation, ref ErrorCodes DataParallelism, double ImportingMain, ref TUIRectangle ContextMethod, double DisplayUser, ref TUISize AppIdentity, bool StoreName, bool HelpTarget, bool ManagerType, TokenElement RunPriority, double ShowVar)
        {
            TUIRectangle OverNotConv;
            double DefaultEmpty = 0;
            double FocusTime = 0;

            // The block height is the last line's height plus the rest of the height scaled by
            // ShowVar. Three 10-high lines with a total height of 30 give 30 at factor 1 and 10 +
            // 20 * 1.5 = 40 at factor 1.5; the last line itself is not scaled.
            double HeightDoc = (ConsumingRandom.Length < 1) ? AppIdentity.Height : RunPriority[ConsumingRandom.Length - 1].RawString + (AppIdentity.Height - RunPriority[ConsumingRandom.Length - 1].RawString) * ShowVar;

            for (int TargetKey = 0; TargetKey < HandleType.Length; TargetKey++)
            {
                // Vertical placement follows SourceState: TimeProvider starts the block below the
                // top margin, FdPinvokeImpl centers it, and any other value ends it above the
                // bottom margin. A centered trace with top 0, bottom 100, block height 30 and
                // 10-high lines at factor 1 gives Y values of 45, 55 and 65 and a box top of 35.
                switch (Reputation)
                {
                    case HttpEntity.TimeProvider:
                        ConsumingRandom[TargetKey] = DefaultEmpty + ContextMethod.Top + DisplayUser + RunPriority[TargetKey].RawString;
                        break;
                    case HttpEntity.FdPinvokeImpl:
                        ConsumingRandom[TargetKey] = DefaultEmpty + (ContextMethod.Top + ContextMethod.Bottom - HeightDoc) / 2 + RunPriority[TargetKey].RawString;
                        break;
                    default:
                        ConsumingRandom[TargetKey] = DefaultEmpty + ContextMethod.Bottom - DisplayUser - HeightDoc + RunPriority[TargetKey].RawString;
                        break;
                }

                DefaultEmpty += RunPriority[TargetKey].RawString * ShowVar;

                // When StoreName is set, the two flags force the horizontal alignment. HelpTarget
                // wins over ManagerType because it is applied second, and the forced value is
                // written back to the caller's variable.
                ErrorCodes CallsView = DataParallelism;
                if (StoreName)
                {
                    //Force field and Not Alone honored only for left to right... too complex to figure out how to handle these otherwise...
                    if (ManagerType) { CallsView = ErrorCodes.Mechanism; DataParallelism = CallsView; }
                    if (HelpTarget) { CallsView = ErrorCodes.OutputModel; DataParallelism = CallsView; }
                }

                // Mechanism puts the line's right end at the right margin minus ImportingMain, and
                // OutputModel centers the line on the rectangle without margins. Any other value
                // starts the line at the left margin plus 0.72 plus ImportingMain.
                switch (CallsView)
                {
                    case ErrorCodes.Mechanism:
                        HandleType[TargetKey] = ContextMethod.Right - DisplayUser - RunPriority[TargetKey].Postion - ImportingMain;
                        break;
                    case ErrorCodes.OutputModel:
                        HandleType[TargetKey] = (ContextMethod.Left + ContextMethod.Right - RunPriority[TargetKey].Postion) / 2;
                        break;
                    default:
                        HandleType[TargetKey] = ContextMethod.Left + DisplayUser + 0.72 + ImportingMain;
                        break;
                }

                // The box's left edge is the smallest X among all lines.
                if (TargetKey == 0 || FocusTime > HandleType[TargetKey]) FocusTime = HandleType[TargetKey];
            }

            // With no lines the box starts at the top margin.
            OverNotConv = new TUIRectangle(FocusTime, ConsumingRandom.Length < 1 ? ContextMethod.Top + DisplayUser : ConsumingRandom[0] - RunPriority[0].RawString, AppIdentity.Width, HeightDoc);

            return OverNotConv;
        }

        /// <summary>
        /// Places lines for a nonzero angle. Each line's Y comes from its extent along the
        /// vertical, |width * RowValue| + height * LineValue. Each X starts from an offset that
        /// grows by line height / RowValue. One shift, chosen by the horizontal mode, is then added
        /// to every X, and the lines' boxes are merged into the returned bounds.
        /// </summary>
        private static TUIRectangle Start2(double[] StringZone, double[] RootItem, HttpEntity StreamUsed, ErrorCodes UriLanguage, double KeyFrame, ref TUIRectangle SheetUsed, double RequestFields, bool NumberHandle, double RowValue, double LineValue, TokenElement NotEscape, double Mapping)
        {
            ErrorCodes MarkupLength = UriLanguage;
            // With NumberHandle, the horizontal mode is set from the angle. An angle of 90, or a
            // negative angle other than -90, gives Mechanism, while other positive angles and -90
            // give CreatorMaps. CreatorMaps has no case in the switch below, so it takes the
            // default branch.
            if (NumberHandle)
            {
                if (KeyFrame == 90) MarkupLength = ErrorCodes.Mechanism;
                else if (KeyFrame > 0) MarkupLength = ErrorCodes.CreatorMaps;
                else if (KeyFrame == -90) MarkupLength = ErrorCodes.CreatorMaps;
                else MarkupLength = ErrorCodes.Mechanism;
            }

            double NeedValidation = 0;
            double OverItems = 0;
            double EntireDirectory = 0;
            double ForMapping = 0;

            for (int FactValue = 0; FactValue < NotEscape.Count; FactValue++)
            {
                double DifferentValue = NotEscape[FactValue].RawString * LineValue;
                double XLength = NotEscape[FactValue].Postion * RowValue;
                double WLength = Math.Abs(XLength) + DifferentValue;

                // For vertical placement, TimeProvider puts Y below the top margin by the extent,
                // FdPinvokeImpl centers it, and any other value puts it at the bottom margin. For
                // negative angles the extent is then subtracted.
                switch (StreamUsed)
                {
                    case HttpEntity.TimeProvider:
                        RootItem[FactValue] = SheetUsed.Top + RequestFields + WLength;
                        break;
                    case HttpEntity.FdPinvokeImpl:
                        RootItem[FactValue] = (SheetUsed.Top + SheetUsed.Bottom + WLength) / 2;
                        break;
                    default:
                        RootItem[FactValue] = SheetUsed.Bottom - RequestFields;
                        break;
                }

                if (KeyFrame < 0) RootItem[FactValue] = RootItem[FactValue] - WLength;

                double WidthByLine = NotEscape[FactValue].Postion * LineValue;
                double HeightByRow = NotEscape[FactValue].RawString * RowValue;

                // For positive angles the step added for line i uses line i's own height, and for
                // negative angles the previous line's height. The next term moves X by the Y
                // difference from the first line, scaled by LineValue / RowValue.
                if (FactValue > 0)
                {
                    int PrevLine = (KeyFrame > 0) ? FactValue : FactValue - 1;
                    double LineShift = NotEscape[PrevLine].RawString / RowValue;

                    EntireDirectory = EntireDirectory + LineShift;
                }

                StringZone[FactValue] = EntireDirectory;

                if (FactValue > 0) StringZone[FactValue] += (RootItem[0] - RootItem[FactValue]) * LineValue / RowValue;

                // Each mode tracks an extreme edge and sets NeedValidation, the single shift that
                // the next loop adds to every X. Mechanism brings the rightmost end to the right
                // margin and the default branch brings the leftmost edge to the left margin.
                // OutputModel centers the span between the two once the last line has been seen.
                switch (MarkupLength)
                {
                    case ErrorCodes.Mechanism:
                        double RightEdge = StringZone[FactValue] + WidthByLine;
                        if (RightEdge > ForMapping || FactValue == 0)
                        {
                            ForMapping = RightEdge;
                            NeedValidation = SheetUsed.Right - RequestFields - RightEdge;
                        }
                        break;
                    case ErrorCodes.OutputModel:
                        double CenterRight = StringZone[FactValue] + WidthByLine;
                        if (CenterRight > ForMapping || FactValue == 0) ForMapping = CenterRight;

                        double CenterLeft = (StringZone[FactValue] - Math.Abs(HeightByRow));
                        if (CenterLeft < OverItems || FactValue == 0) OverItems = CenterLeft;

                        if (FactValue == NotEscape.Count - 1)
                        {
                            if (KeyFrame > 0)
                            {
                                //for the moment leave this not accurate (one line off), it doesnt matter...
                                double CenterOffsetUp = NotEscape[0].RawString * RowValue;
                                NeedValidation = (SheetUsed.Left + SheetUsed.Right - (ForMapping - OverItems)) / 2 + CenterOffsetUp;
                            }
                            else
                            {
                                double CenterOffsetDown = NotEscape[0].Postion * LineValue;
                                NeedValidation = (SheetUsed.Left + SheetUsed.Right + (ForMapping - OverItems)) / 2 - CenterOffsetDown;
                            }
                        }
                        break;
                    default:
                        double LeftEdge = StringZone[FactValue] - Math.Abs(HeightByRow);
                        if (LeftEdge < OverItems || FactValue == 0)
                        {
                            OverItems = LeftEdge;
                            NeedValidation = SheetUsed.Left + RequestFields - LeftEdge;
                        }
                        break;
                }
            }

            double BoundsLeft = 0;
            double BoundsTop = 0;
            double BoundsRight = 0;
            double BoundsBottom = 0;

            // Applies the shift, then merges each line's box from ErrorFormat into the bounds. The
            // first line sets the bounds directly, so the zero starting values remain only when
            // there are no lines, which gives an empty rectangle at the origin.
            for (int LineIndex = 0; LineIndex < NotEscape.Count; LineIndex++)
            {
                StringZone[LineIndex] += NeedValidation;
                double WidthByLine = NotEscape[LineIndex].Postion * LineValue;
                double HeightByRow = NotEscape[LineIndex].RawString * RowValue;
                double HeightByLine = NotEscape[LineIndex].RawString * LineValue;
                double WidthByRow = NotEscape[LineIndex].Postion * RowValue;

                if (LineIndex == 0)
                {
                    ErrorFormat(StringZone[LineIndex], RootItem[LineIndex], KeyFrame, WidthByLine, HeightByRow, HeightByLine, WidthByRow, out BoundsLeft, out BoundsTop, out BoundsRight, out BoundsBottom);
                }
                else
				{
                    double LineLeft, LineTop, LineRight, LineBottom;
                    ErrorFormat(StringZone[LineIndex], RootItem[LineIndex], KeyFrame, WidthByLine, HeightByRow, HeightByLine, WidthByRow, out LineLeft, out LineTop, out LineRight, out LineBottom);
                    BoundsLeft = Math.Min(BoundsLeft, LineLeft);
                    BoundsRight = Math.Max(BoundsRight, LineRight);
                    BoundsTop = Math.Min(BoundsTop, LineTop);
                    BoundsBottom = Math.Max(BoundsBottom, LineBottom);
                }

                // For negative angles, each origin then moves by the line's height, after its box
                // was already measured from the unmoved point.
                if (KeyFrame < 0)
                {
                    RootItem[LineIndex] += HeightByLine;
                    StringZone[LineIndex] += HeightByRow;
                }
            }

            return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);
        }

        /// <summary>
        /// Computes the box of one rotated line from its origin. The box reaches left by
        /// |HeightByRow| and right by WidthByLine. For positive angles it rises above the origin by
        /// WidthByRow + HeightByLine. Otherwise its top is the origin and its bottom is LineY -
        /// WidthByRow + HeightByLine.
        /// </summary>
        private static void ErrorFormat(double LineX, double LineY, double KeyFrame, double WidthByLine, double HeightByRow, double HeightByLine, double WidthByRow, out double LineLeft, out double LineTop, out double LineRight, out double LineBottom)
        {
            LineLeft = LineX - Math.Abs(HeightByRow);
            LineRight = LineX + WidthByLine;

            if (KeyFrame > 0)
            {
                LineTop = LineY - WidthByRow - HeightByLine;
                LineBottom = LineY;
            }
            else
			{
                LineTop = LineY;
                LineBottom = LineY - WidthByRow + HeightByLine;
            }
        }

        /// <summary>
        /// Draws one justified or distributed line word by word, spreading the spare width evenly
        /// between words. The text is first reordered by OnTimerElapsed and then split after each
        /// space, so each word keeps its trailing space; for example, "ab cd" gives "ab " and "cd".
        /// </summary>
        private static void ColumnInt64(ExcelFile OperandName, AlbumCase OperandIsType, CorMethodAttr FontCache, double Zoom, bool WriteBlockType, TUIFont NoCacheItem, TUIColor ScriptWrite, double UpdateIndex, double IgnoreClear, TUIRectangle TapHole, double ExitParse, TRichString YieldResult, double ArchiveSolutionsToDirectory, double ObjectTargetFile, bool NeedTables, TAdaptativeFormats AdaptativeFormats, TFlxReadingOrder Overflow)
        {
            List<TRichString> Words = new List<TRichString>();
            YieldResult = OnTimerElapsed(YieldResult, WriteBlockType, Overflow);
            string Text = YieldResult.Value;
            int WordStart = 0;
            int SpacePos;

            for (; (SpacePos = Text.IndexOf(' ', WordStart)) >= 0; WordStart = SpacePos + 1) Words.Add(YieldResult.Substring(WordStart, SpacePos - WordStart + 1));
            if (WordStart < Text.Length) Words.Add(YieldResult.Substring(WordStart));

            double Descent;
            double TextWidth = ArchiveSolutionsToDirectory;
            double WordSpacing = 0;
            // The gap between words is the cell width less 2, less both margins and less the line
            // width, shared over the gaps. Width 100, margin 2, line width 60 and 3 words give
            // (100 - 2 - 4 - 60) / 2 = 17. A single word, or a negative result, adds no gap.
            if (Words.Count - 1 > 0) WordSpacing = (TapHole.Width - 2 - 2 * ExitParse - TextWidth) / (Words.Count - 1);


            double CurrentX = TapHole.Left + 1 + ExitParse;
            // A lone word is centered only when NeedTables is set. Otherwise drawing starts 1 plus
            // the margin from the left edge.
            if (Words.Count == 1 && NeedTables) CurrentX = (TapHole.Left + TapHole.Right - TextWidth) / 2;



            for (int WordIndex = 0; WordIndex < Words.Count; WordIndex++)
            {
                TRichString Word = Words[WordIndex];
                // Each word is drawn unrotated with FontScale 1, and X then advances by the word's
                // measured width.
                GetColorBgra(OperandName, OperandIsType, FontCache, Zoom, NoCacheItem, ScriptWrite, CurrentX, UpdateIndex, IgnoreClear, Word, 0, ObjectTargetFile, AdaptativeFormats, Overflow,1);
                CurrentX = CurrentX + VDirTool.AddAsMaster(OperandIsType, FontCache, Zoom, NoCacheItem, Word, out Descent).Width;
                if (WordSpacing > 0) CurrentX = CurrentX + WordSpacing;
            }
        }

        /// <summary>
        /// Draws one line at (X, Y), passing X, Y and Angle to BodyOrigin.TestNoLock when Angle is
        /// not 0. Plain text is drawn in one call, with a scaled-down font when FontScale is below
        /// 1. Rich text is drawn piece by piece: any text before the first run in the base font,
        /// then each run in its own font and color. X advances by each piece's measured width.
        /// </summary>
        internal static void GetColorBgra(ExcelFile Workbook, AlbumCase BodyOrigin, CorMethodAttr FontCache, double Zoom, TUIFont BaseFont, TUIColor TextColor, double X, double Y, double RulesComment, TRichString Text, double Angle, double LineAscent, TAdaptativeFormats AdaptativeFormats, TFlxReadingOrder ReadingOrder, double FontScale)
        {
            if (Text.Length == 0) return;

            // AddJoin, called before the try, is matched by UrlRequired in the finally block, so
            // the pair stays balanced even when drawing throws. Both calls happen only for a
            // nonzero angle.
            if (Angle != 0) BodyOrigin.AddJoin();

            try
            {
                if (Angle != 0) BodyOrigin.TestNoLock(X, Y, Angle);

                using (TUIBrush TextBrush = TUISolidBrush.Create(TextColor))
                {
                    if (Text.RTFRunCount == 0)
                    {
                        if (FontScale < 1)
                        {
                            using (TUIFont ScaledFont = ReadJavaScript(BaseFont, FontScale)) WriteValues(BodyOrigin, ScaledFont, X, Y, RulesComment, Text, AdaptativeFormats, ReadingOrder, TextBrush);
                        }
                        else WriteValues(BodyOrigin, BaseFont, X, Y, RulesComment, Text, AdaptativeFormats, ReadingOrder, TextBrush);
                    }
                    else
                    {
                        TUISize RunSize;

                        TUIFont RunBaseFont = BaseFont;
                        if (FontScale < 1) RunBaseFont = ReadJavaScript(BaseFont, FontScale);

                        try
                        {
                            // Run bounds are clamped to the text length. For a 10-character text
                            // with runs at 3 and 12, the text before the runs is characters 0 to
                            // 2, the first run covers 3 to 9, and the last run starts at 10 and
                            // draws an empty string.
                            string FirstText = Text.Value.Substring(0, Math.Min(Text.RTFRun(0).FirstChar, Text.Length));
                            if (FirstText.Length > 0)
                            {
                                RunSize = BodyOrigin.GetStructField(FirstText, RunBaseFont, new TPointF(X, Y));
                                // Y is shifted by RulesComment minus the difference between
                                // LineAscent and BodyOrigin.DeliverEvent for the font in use. Each
                                // run below follows the same pattern, with its style's
                                // ToThisAssembly in place of RulesComment.
                                BodyOrigin.Generic(FirstText, RunBaseFont, TextBrush, X, Y + RulesComment - (LineAscent - BodyOrigin.DeliverEvent(RunBaseFont)), ReadingOrder);
                                X += RunSize.Width;
                            }

                            for (int RunIndex = 0; RunIndex < Text.RTFRunCount - 1; RunIndex++)
                            {
                                TFlxFont RunFlxFont = Text.GetFont(Text.RTFRun(RunIndex).FontIndex);
                                FindReferences RunStyle = new FindReferences(RunFlxFont.Style);
                                // Run fonts come from FontCache at Zoom times the style's
                                // BarWaiter times FontScale and are not disposed here. Only a
                                // scaled base font created above is disposed in the finally block.
                                TUIFont RunFont = FontCache.TagType(RunFlxFont, Zoom * RunStyle.BarWaiter * FontScale);

                                using (TUIBrush RunBrush = TUISolidBrush.Create(TestGreyscale(Workbook, RunFlxFont.Color)))
                                {
                                    int RunStart = Text.RTFRun(RunIndex).FirstChar;
                                    if (RunStart >= Text.Length) RunStart = Text.Length;
                                    int RunLength = Text.RTFRun(RunIndex + 1).FirstChar;
                                    if (RunLength >= Text.Length) RunLength = Text.Length;
                                    RunLength -= RunStart;
                                    string RunText = Text.Value.Substring(RunStart, RunLength);

                                    //careful with matrix, must modify PDF code if changing this...
                                    RunSize = BodyOrigin.GetStructField(RunText, RunFont, new TPointF(X, Y));
                                    BodyOrigin.Generic(RunText, RunFont, RunBrush, X, Y + RunStyle.ToThisAssembly(BodyOrigin, RunFont) - (LineAscent - BodyOrigin.DeliverEvent(RunFont)), ReadingOrder);

                                    X = X + RunSize.Width;
                                }
                            }

                            TFlxFont LastFlxFont = Text.GetFont(Text.RTFRun(Text.RTFRunCount - 1).FontIndex);
                            FindReferences LastStyle = new FindReferences(LastFlxFont.Style);
                            TUIFont LastFont = FontCache.TagType(LastFlxFont, Zoom * LastStyle.BarWaiter * FontScale);

                            using (TUIBrush LastBrush = TUISolidBrush.Create(TestGreyscale(Workbook, LastFlxFont.Color)))
                            {
                                int LastStart = Text.RTFRun(Text.RTFRunCount - 1).FirstChar;
                                if (LastStart >= Text.Length) LastStart = Text.Length;
                                string LastText = Text.Value.Substring(LastStart);
                                RunSize = BodyOrigin.GetStructField(LastText, LastFont, new TPointF(X, Y));
                                BodyOrigin.Generic(LastText, LastFont, LastBrush, X, Y + LastStyle.ToThisAssembly(BodyOrigin, LastFont) - (LineAscent - BodyOrigin.DeliverEvent(LastFont)), ReadingOrder);
                            }
                        }
                        finally
                        {
                            if (RunBaseFont != BaseFont && RunBaseFont != null) RunBaseFont.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (Angle != 0) BodyOrigin.UrlRequired();
            }
        }

        /// <summary>
        /// Creates a new font scaled by Scale and reduced by 0.1 point, never below 1 point: 10 pt
        /// at 0.5 gives 4.9 pt, and 1 pt at 0.5 gives 1 pt. The caller disposes the returned font.
        /// </summary>
        private static TUIFont ReadJavaScript(TUIFont Font, double Scale)
        {
            double NewSize = Font.SizeInPoints * Scale - 0.1;
            if (NewSize < 1) NewSize = 1;
            return TUIFont.Create(Font.Name, NewSize, Font.Style);
        }

        /// <summary>
        /// Draws the text in one call when there are no separators, and otherwise in segments
        /// through RunElevated. YOffset is added to Y in both cases.
        /// </summary>
        private static void WriteValues(AlbumCase Canvas, TUIFont Font, double X, double Y, double YOffset, TRichString Text, TAdaptativeFormats AdaptativeFormats, TFlxReadingOrder ReadingOrder, TUIBrush Brush)
        {
            if (AdaptativeFormats == null || AdaptativeFormats.Separators == null || AdaptativeFormats.Separators.Length == 0)
            {
                Canvas.Generic(Text.Value, Font, Brush, X, Y + YOffset, ReadingOrder);
            }
            else
            {
                RunElevated(Canvas, AdaptativeFormats, Text.Value, Font, Brush, X, Y + YOffset, ReadingOrder);
            }
        }

        /// <summary>
        /// Draws the text in segments split at each separator position. The separator character
        /// itself is not drawn, but X advances by the width of the segment plus that character. For
        /// "1,234" with a separator at 1, "1" is drawn, X grows by the width of "1,", then "234" is
        /// drawn. Positions must ascend and be at or after the current segment start, or Substring
        /// gets a negative length; a position at or past the end stops the loop.
        /// </summary>
        private static void RunElevated(AlbumCase Canvas, TAdaptativeFormats AdaptativeFormats, string Text, TUIFont Font, TUIBrush Brush, double X, double Y, TFlxReadingOrder ReadingOrder)
        {
            int SegmentStart = 0;
            foreach (TCharAndPos Separator in AdaptativeFormats.Separators)
            {
                if (Separator.Pos >= Text.Length) break;

                string Segment = Text.Substring(SegmentStart, Separator.Pos - SegmentStart);
                Canvas.Generic(Segment, Font, Brush, X, Y, ReadingOrder);
                SegmentStart = Separator.Pos + 1;
                X = X + Canvas.DelayBind(Segment + Text[Separator.Pos], Font).Width;
                // When CacheManager.LookupAlias is true at the separator, one more character after
                // it is skipped. The width added above covers only the separator character.
                if (SegmentStart - 1 < Text.Length && SegmentStart - 1 >= 0 && CacheManager.LookupAlias(Text, SegmentStart - 1)) SegmentStart++;
            }

            if (SegmentStart < Text.Length) Canvas.Generic(Text.Substring(SegmentStart), Font, Brush, X, Y, ReadingOrder);
        }

        /// <summary>
        /// Draws all lines of a cell. Nothing is drawn unless TextRect overlaps PaintClipRect
        /// horizontally and ClipRect and PaintClipRect overlap by more than 0.001 in both
        /// directions.
        /// </summary>
        internal static void WriteOperand(ExcelFile Workbook, AlbumCase Canvas, CorMethodAttr FontCache, double Zoom, bool ReverseRtl, ref TUIRectangle CellRect, ref TUIRectangle PaintClipRect, ref TUIRectangle ClipRect, ref TUIRectangle TextRect, double Margin, THFlxAlignment HAlign, TVFlxAlignment VAlign, double Angle, TUIColor TextColor, FindReferences FontStyle, TRichString Text, TUISize TextExtent, TokenElement Lines, TUIFont Font, ServiceBuilder LineOffsets, double[] LinesX, double[] LinesY, TFlxReadingOrder ReadingOrder, double FontScale)
        {
            TUIRectangle Intersection = CellRect;

            if (TextRect.Right > PaintClipRect.Left && TextRect.Left < PaintClipRect.Right && HandleWhere(ClipRect, PaintClipRect, out Intersection))
            {
                double LineSpacing = 0;
                int LineCount = Lines.Count;
                if (VAlign == TVFlxAlignment.justify || VAlign == TVFlxAlignment.distributed)
				{
                    // For vertical justify or distributed, the spare cell height is spread between
                    // the lines. Cell height 100, text height 40, margin 2 and 3 lines give (100 -
                    // 40 - 4) / 2 = 28, added to the Y of each following line. A single line gets
                    // no extra spacing.
                    if (LineCount > 1) LineSpacing = (CellRect.Height - TextExtent.Height - 2 * Margin) / (LineCount - 1);
                }

                double Epsilon = 0.0001; //needed else 0.0000001 is not equal 0.000000 (and thus it enters in "else" condition).

                // Chooses the rectangle passed to Canvas.NewObject. It is PaintClipRect when the
                // text lies inside ClipRect, and the intersection for angles 0 and 90. For other
                // angles it is the intersection's vertical range across the full width of
                // PaintClipRect.
                if (ClipRect.Left - Epsilon <= TextRect.Left && ClipRect.Right + Epsilon >= TextRect.Right && ClipRect.Top - Epsilon <= TextRect.Top && ClipRect.Bottom + Epsilon >= TextRect.Bottom)
                {
                    Canvas.NewObject(PaintClipRect);
                }
                else if (Angle == 0 || Angle == 90)
                {
                    Canvas.NewObject(Intersection);
                }
                else
                {
                    Canvas.NewObject(TUIRectangle.FromLTRB(PaintClipRect.Left, Intersection.Top, PaintClipRect.Right, Intersection.Bottom));
                }

                double ExtraY = 0;

                for (int LineIndex = 0; LineIndex < LineCount; LineIndex++)
                {
                    TypedValue Line = Lines[LineIndex];

                    // Only unrotated lines are drawn word by word: distributed ones always,
                    // justified ones only when marked for it.
                    if (Angle == 0 && (HAlign == THFlxAlignment.justify && Line.KeyValueForm || HAlign == THFlxAlignment.distributed))
                    {
                        // Word-by-word lines get the intersection again, whichever rectangle was
                        // chosen above.
                        Canvas.NewObject(Intersection);
                        ColumnInt64(Workbook, Canvas, FontCache, Zoom, ReverseRtl, Font, TextColor, LinesY[LineIndex] + ExtraY, FontStyle.ToThisAssembly(Canvas, Font), CellRect, Margin, Line.Determiner, Line.Postion, LineOffsets[LineIndex], HAlign == THFlxAlignment.distributed, Line.FireMethod, ReadingOrder);
                    }
                    else
					{
                        // Other lines are drawn at their computed X and Y. The text is reordered
                        // by OnTimerElapsed when ReverseRtl is set, and LineOffsets[LineIndex] is
                        // passed as the line ascent.
                        GetColorBgra(Workbook, Canvas, FontCache, Zoom, Font, TextColor, LinesX[LineIndex], LinesY[LineIndex] + ExtraY, FontStyle.ToThisAssembly(Canvas, Font), OnTimerElapsed(Line.Determiner, ReverseRtl, ReadingOrder), Angle, LineOffsets[LineIndex], Line.FireMethod, ReadingOrder, FontScale);
                    }

                    ExtraY = ExtraY + LineSpacing;
                }
            }
        }
    }
}
