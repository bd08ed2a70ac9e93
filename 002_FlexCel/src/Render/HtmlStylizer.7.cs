/*
 * Drives the renderer for whole-range work: drawing a cell range into an image, computing the
 * printed size of a range, and running every range from HasScore through two passes. RebuildCache,
 * InterfaceNames and GetIndexOf each create a fresh HtmlStylizer and prepare it with ReadUInt64.
 * Each releases it with IsChangeIntent in a finally block, and calls BuildClaims and InitOngoing
 * for a range before sizing or drawing it. MemberMapping, SC_ACTION_TYPE and Authentication are
 * small helpers for counting range positions, ordering ranges, and pairing a range with a
 * rectangle.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
	internal partial class HtmlStylizer: ErrorModel
	{
        #region Populate
        /// <summary>
        /// Renders rows DocType..ReplicaSetName and columns ConfigManager..SubCategory into an
        /// image at the resolution DefaultOffset. The optional parts run in order: ParseAstType
        /// when CorProcess is set, then the cells row by row, then, when Devices is set, Replace7
        /// and the two ResourceExists passes.
        /// </summary>
        private TUIImage OddPow(ExcelFile Unlucky, int DocType, int ConfigManager, int ReplicaSetName, int SubCategory, bool CorProcess, double DefaultOffset,
            TUISmoothingMode Counter9, TUIInterpolationMode ExecutablePath, 
            bool BreakToken, bool AllPlans, bool Devices, LeafShort DefaultLabel)
        {
            ManagedType = Unlucky;
            TXlsCellRange Digits = new TXlsCellRange(DocType, ConfigManager, ReplicaSetName, SubCategory);
            BuildClaims(Digits, 0, 1);

            InitOngoing(Digits, 0);

            AdminPass = Unlucky.PrintGridLines;
            NumSizes = AlphaBlending.PrintBlackAndWhite;
            FpSave = AlphaBlending.SheetIsRightToLeft;
            ObjectToID = Unlucky.ShowFormulaText;
            ReaderPosition = Unlucky.GridLinesColor.ToColor(ManagedType, Colors.LightGray); 

            // VisitRepeat and PageDown are given the last column and row plus one.
            TUIRectangle pageSize = checked(new TUIRectangle(0, 0, VisitRepeat(ConfigManager, SubCategory+1), PageDown(DocType, ReplicaSetName+1)));
            
            // Image size in pixels. For example, a width of 300 with DefaultOffset 2 and
            // InstanceExpr 4 gives round(300 * 2 / 4) = 150.
            int newWidth = checked((int)Math.Round(pageSize.Width * DefaultOffset / InstanceExpr));
            int newHeight = checked((int)Math.Round(pageSize.Height * DefaultOffset / InstanceExpr));

            // The background is cleared to white only when CorProcess is set and AllPlans is not;
            // otherwise the clear colour is empty.
            TUIColor clearColor = CorProcess && !AllPlans? Colors.White: TUIColor.Empty;

            using (TUIGraphicsCreator g = TUIGraphicsCreator.Create(DefaultOffset, Counter9, BreakToken, ExecutablePath, clearColor, newWidth, newHeight))
            {
                AssetLinks = g.GetCanvas();
                // Paired with DestroySFormat in the outer finally, so the canvas is released from
                // it even if drawing throws.
                AssetLinks.CreateSFormat();
                try
                {
                    TUIRectangle un = new TUIRectangle(0, 0, pageSize.Width + 1, pageSize.Height + 1); //We add 1 px to the rect to avoid next page effect when converting to integers later.

                    // Undone by GetBaseMembers in the matching finally.
                    VerboseLogging.SetWithBuffer(Digits);
                    try
                    {
                        TUIRectangle oneOverNearestBounds = new TUIRectangle(0, 0, 0, 0);
                        if (CorProcess)
                        {
                            // Smoothing is switched off only for ParseAstType and restored to the
                            // caller's mode in a finally block.
                            g.SmoothingMode = TUISmoothingMode.None;
                            try
                            {
                                ParseAstType(Digits, un);
                            }
                            finally { g.SmoothingMode = Counter9; }
                        } 

                        // One SharedSteps collection is shared by every FindIdMember call and then
                        // by Replace7.
                        SharedSteps SizeCollection = new SharedSteps();

                        for (int r = DocType; r <= ReplicaSetName; r++)
                        {
                            // Rows of zero height are skipped without moving Y, so they take no
                            // space in the image.
                            if (AlphaBlending.GetRowHeight(r, true) == 0) continue;
                         
                            oneOverNearestBounds.Height = UrlRegex(r);
                            for (int c = ConfigManager; c <= SubCategory; c++)
                            {
                                oneOverNearestBounds.Width = ConvertToShort(c);                            
                                // Cells for which AdjustForScale returns true are not drawn, but X
                                // still advances by their width so that later columns stay in
                                // place.
                                if (!AdjustForScale(r, c))
                                {
                                    FindIdMember(c, r, c, r, oneOverNearestBounds, pageSize, SizeCollection, true, false, CSharp542.SEALED, DefaultLabel);
                                }
                                oneOverNearestBounds.X += oneOverNearestBounds.Width;
                            }
                            // X returns to the left edge and Y moves down by the row height before
                            // the next row.
                            oneOverNearestBounds.X = 0;
                            oneOverNearestBounds.Y += oneOverNearestBounds.Height;

                        }
                        if (Devices)
                        {
                            AssetLinks.ResetClip();
                            Replace7(Digits, pageSize, SizeCollection, out _, out _, false);
                            var drawPrintObjVisitor = new ParentMenuAuto(AlphaBlending, AssetLinks, TState, Confidential, THidePrintObjects.None, SensorType, IdProperty, this, pageSize, PairRegex);
                            // The same visitor runs twice, first with false and then with true.
                            ResourceExists(Digits, pageSize, drawPrintObjVisitor, false);
                            ResourceExists(Digits, pageSize, drawPrintObjVisitor, true);
                        }
                    }
                    finally { VerboseLogging.GetBaseMembers(); }
                }
                finally
                {
                    AssetLinks.DestroySFormat();
                }

                return g.UnlockImage();
            }
        }
        #endregion

        #region Static
        /// <summary>
        /// Public wrapper around OddPow. It sets Confidential from RunTrotterStep before ReadUInt64
        /// and always passes LeafShort.UserUpdated. OhlohUser, IsDefault and ItemsInflight become
        /// BreakToken, AllPlans and Devices, in that order.
        /// </summary>
        public static TUIImage RebuildCache(ExcelFile AllModes, int InferenceScore, int Splorg, int NameFullPath, int EventHour, 
            bool SeatInfo, double SomeOtherValue,
             TUISmoothingMode Channels, TUIInterpolationMode AllowEmpty, bool OhlohUser, double RunTrotterStep, 
            bool IsDefault, bool ItemsInflight)
        {
            HtmlStylizer hr = new HtmlStylizer();
            hr.Confidential = RunTrotterStep;
            hr.ReadUInt64();
            try
            {
                return hr.OddPow(AllModes, InferenceScore, Splorg, NameFullPath, EventHour, SeatInfo, SomeOtherValue, Channels, AllowEmpty, 
                    OhlohUser, IsDefault, ItemsInflight, LeafShort.UserUpdated);
            }
            finally
            {
                hr.IsChangeIntent();
            }
        }

        /// <summary>
		/// Gets the total size that the workbook has when printed.
		/// </summary>
		/// <param name="NetworkWrites">ExcelFile that contains the data to print.</param>
		/// <param name="Remaining">Row for the start of the range to print.</param>
		/// <param name="Jobdatamap">Column for the start of the range to print.</param>
		/// <param name="IndexBounds">Row for the end of the range to print.</param>
		/// <param name="CorObjectValue">Column for the end of the range to print.</param>
		/// <param name="Issued">True to add the page margins.</param> 
		/// <returns>A TUIRectangle with width and height.</returns>
        public static TUIRectangle InterfaceNames(ExcelFile NetworkWrites, int Remaining, int Jobdatamap, int IndexBounds, int CorObjectValue, bool Issued)
        {
            HtmlStylizer hr = new HtmlStylizer();
            // The temporary InstanceProxy supplies Endpoints to the renderer and is disposed when
            // sizing ends.
            using (var tempList = new InstanceProxy())
            {
                hr.EmptyComment(tempList.Endpoints);

                hr.ManagedType = NetworkWrites;
                hr.ReadUInt64();

                try
                {
                    TXlsCellRange range = new TXlsCellRange(Remaining, Jobdatamap, IndexBounds, CorObjectValue);

                    // Only the first range returned by HasScore is measured.
                    TXlsCellRange[] ranges = hr.HasScore(range);
                    TXlsCellRange r = ranges[0];
                    hr.BuildClaims(r, 0, 1);

                    hr.InitOngoing(r, 0);
                        
                    MemberMapping inMap = hr.GetCompilation(r);
                    // The page comes from paper size and orientation alone. BindDouble turns it
                    // into the rectangle un that GetFakeEvents works within.
                    TUIRectangle pageSize = CreatableTypes(NetworkWrites);
                    TUIRectangle un;
                    hr.Graph = pageSize;
                    un = hr.BindDouble(pageSize);

                    hr.GetFakeEvents(r, pageSize, un, inMap);
                    double xMar = 0;
                    double yMar = 0;
                    if (Issued)
                    {
                        TXlsMargins margins = NetworkWrites.GetPrintMargins();
                        // Margins are scaled by InstanceExpr before they are added to the range
                        // size.
                        xMar = (margins.Left + margins.Right) * InstanceExpr;
                        yMar = (margins.Top + margins.Bottom) * InstanceExpr;
                    }  

                    return checked(new TUIRectangle(0, 0, xMar + hr.VisitRepeat(r.Left, r.Right + 1), yMar + hr.PageDown(r.Top, r.Bottom + 1)));
                }
                finally
                {
                    hr.IsChangeIntent();
                }
            }
        }

        /// <summary>
        /// Runs every range from HasScore, which is called with -1 bounds, in two passes. The first
        /// pass lays out each range and keeps the smallest Confidential value. The second calls
        /// AskTaskContent for each range with that shared value, its index and the range count.
        /// </summary>
        internal static void GetIndexOf(ExcelFile InnerSteps, int InstructFile, TUIRectangle InReceive, TUIRectangle MoreBlarg, int TheItems)
        {
            HtmlStylizer hr = new HtmlStylizer();
            using (var tempList = new InstanceProxy())
            {
                hr.EmptyComment(tempList.Endpoints);

                hr.ManagedType = InnerSteps;
                hr.ReadUInt64();

                try
                {
                    TXlsCellRange[] ranges = hr.HasScore(new TXlsCellRange(-1, -1, -1, -1));
                    // A non-positive width or height falls back to the paper rectangle, and
                    // MoreBlarg then falls back to InReceive.
                    if (InReceive.Width <= 0 || InReceive.Height <= 0)
                    {
                        InReceive = CreatableTypes(InnerSteps);
                    }
                    if (MoreBlarg.Width <= 0 || MoreBlarg.Height <= 0)
                    {
                        MoreBlarg = InReceive;
                    }

                    int i = 0;
                    double confidential = -1;
                    foreach (TXlsCellRange r in ranges)
                    {
                        MemberMapping inMap = hr.GetCompilation(r);
                        hr.Graph = MoreBlarg;
                        hr.BuildClaims(r, i, ranges.Length);

                        hr.InitOngoing(r, i);

                        TUIRectangle un = hr.BindDouble(InReceive);
                        hr.FetchOptions();

                        hr.GetFakeEvents(r, InReceive, un, inMap);
                        // confidential starts at -1 as a marker for none yet, and the first range
                        // always sets it. For ranges giving 0.8 and 0.6, the result is 0.6.
                        if (confidential < 0 || hr.Confidential < confidential) confidential = hr.Confidential;
                        i++;
                    }
                    // A value still below 0 here means there were no ranges or every Confidential
                    // was negative, and an internal error is raised.
                    if (confidential < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
                    
                    i = 0;
                    foreach (TXlsCellRange r in ranges)
                    {
                        hr.AskTaskContent(InstructFile, InReceive, MoreBlarg, TheItems, r, i, ranges.Length, confidential);

                        i++;
                    }
                }
                finally
                {
                    hr.IsChangeIntent();
                }
            }
        }

        /// <summary>
        /// Builds the page rectangle from the paper size, swapping width and height for landscape:
        /// a 100 by 200 sheet becomes 200 by 100.
        /// </summary>
        internal static TUIRectangle CreatableTypes(ExcelFile OnSerializing)
        {
            TPaperDimensions pd = OnSerializing.PrintPaperDimensions;
            if (OnSerializing.PrintLandscape)
            {
                double width = pd.Width;
                pd.Width = pd.Height;
                pd.Height = width;
            }
            return new TUIRectangle(0, 0, pd.Width, pd.Height);
        }

        internal HtmlStylizer GetSaveSize()
        {
            // MemberwiseClone makes a shallow copy: value fields are copied, and reference fields
            // are shared with the original.
            HtmlStylizer clon = (HtmlStylizer)MemberwiseClone();
            return clon;
        }
        #endregion

    }

    /// <summary>
    /// Holds two inclusive index ranges, TargetsByLevel..CanSetText and NotEqual..Indented. These
    /// are used to count how many of their positions lie before a given index.
    /// </summary>
    internal class MemberMapping
    {
        internal int TargetsByLevel;
        internal int CanSetText;
        internal int NotEqual;
        internal int Indented;

        internal MemberMapping(int DisposeCalled, int IsUnknownBang, int CanSeek, int UrlCategory)
        {
            TargetsByLevel = DisposeCalled;
            CanSetText = IsUnknownBang;
            NotEqual = CanSeek;
            Indented = UrlCategory;
        }

        /// <summary>
        /// Last index before KindName, capped at CanSetText.
        /// </summary>
        internal int MakeOptions(int KindName)
        {
            return Math.Min(CanSetText, checked(KindName - 1));
        }

        internal int Collation(int PublishedDate)
        {
            return Math.Min(Indented, checked(PublishedDate - 1));
        }

        /// <summary>
        /// Counts the indices from TargetsByLevel up to MakeOptions. With TargetsByLevel 2 and
        /// CanSetText 5, the argument 10 gives min(5, 9) - 2 + 1 = 4, the argument 3 gives 1, and
        /// the argument 2 gives 0.
        /// </summary>
        internal int EnqueuWorkItem(int WasSuccessful)
        {
            int colsFromHere = MakeOptions(WasSuccessful);
            if (colsFromHere >= TargetsByLevel)
            {
                return checked(colsFromHere - TargetsByLevel + 1);
            }
            return 0;
        }

        /// <summary>
        /// The same count for NotEqual..Indented, capped through Collation.
        /// </summary>
        internal int GetOffset(int IsOver9000)
        {
            int rowsFromHere = Collation(IsOver9000);
            if (rowsFromHere >= NotEqual)
            {
                return checked(rowsFromHere - NotEqual + 1);
            }
            return 0;
        }
    }

    /// <summary>
    /// Orders ranges with nulls first, then by Top and then by Left. When the constructor flag is
    /// true, Left is compared first, giving column-first order.
    /// </summary>
    internal class SC_ACTION_TYPE : IComparer<TXlsCellRange>
    {
        private readonly bool Unused;
        public SC_ACTION_TYPE(bool Employee)
        {
            Unused = Employee;
        }

        public int Compare(TXlsCellRange CacheHits, TXlsCellRange OnlyInC)
        {
            if (CacheHits == null)
            {
                if (OnlyInC == null) return 0;
                return -1;
            }
            if (OnlyInC == null) return 1;
            int i;

            if (Unused)
            {
                i = CacheHits.Left.CompareTo(OnlyInC.Left);
                if (i != 0) return i;
            }

            i = CacheHits.Top.CompareTo(OnlyInC.Top);
            if (i != 0) return i;

            return CacheHits.Left.CompareTo(OnlyInC.Left);
        }
    }

    /// <summary>
    /// Pairs a cell range with a rectangle, both set in the constructor.
    /// </summary>
    internal class Authentication
    {
        internal TUIRectangle CheckIdRequest;
        internal TXlsCellRange Prior;

        public Authentication(TXlsCellRange BodyEnd, TUIRectangle HasShopVerb)
        {
            CheckIdRequest = HasShopVerb;
            Prior = BodyEnd;
        }
    }
}
