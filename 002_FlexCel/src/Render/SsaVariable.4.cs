using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
#if (MONOANDROID || COREDROID)
using FlexCel.Core.Android;
#endif
#if WPF
#if DRAWINGCORE
#else
using System.Windows.Forms;
#endif
#endif
namespace FlexCel.Render
{
    internal partial class SsaVariable : ImageState
    {
        #region Private Methods
        #region Painting

        private void SendBundle(bool CommandTexts, bool HasWarnings, HtmlStylizer[,] Comparison, TUIFont VisualLineMode, TUISize NewScreenshot)
        {
            //Comparison is stored as columns-rows.

            double deltaX = 0;
            double mySpace = NewScreenshot.Height - StateClient.FontLinespacing(VisualLineMode) - StateClient.FontDescent(VisualLineMode);
            for (int i = Comparison.GetLength(1) - 2; i >= 0; i--)
            {
                double maxSize = 0;

                for (int p = 0; p < Comparison.GetLength(0); p++)
                {
                    if (p >= Comparison.GetLength(0) || string.IsNullOrEmpty(Comparison[p, i].InsertSql)) continue;

                    if (HasWarnings)
                    {
                        if (Comparison[p, i].Figure.Height > maxSize) maxSize = Comparison[p, i].Figure.Height;
                    }
                    else
                    {
                        if (Comparison[p, i].Figure.Width > maxSize) maxSize = Comparison[p, i].Figure.Width;
                    }
                }
                for (int p = 0; p < Comparison.GetLength(0); p++)
                {
                    if (p >= Comparison.GetLength(0) || string.IsNullOrEmpty(Comparison[p, i].InsertSql)) continue;
                    if (HasWarnings)
                    {
                        double valDeltaX = CommandTexts ? deltaX : -deltaX;

                        Comparison[p, i].ExpandedSQL.Height = maxSize;
                        Comparison[p, i].ExpandedSQL.Y += valDeltaX;
                        Comparison[p, i].Figure.Height = maxSize;

                        ToolEventArgs.OnCodeChanging(ref Comparison[p, i].Figure, Comparison[p, i].Symbol, Comparison[p, i].ErrorOccurred, 0, valDeltaX);
                    }
                    else
                    {
                        double valDeltaX = CommandTexts ? deltaX : -deltaX;

                        Comparison[p, i].ExpandedSQL.Width = maxSize;
                        Comparison[p, i].ExpandedSQL.X -= valDeltaX;
                        Comparison[p, i].Figure.Width = maxSize;

                        ToolEventArgs.OnCodeChanging(ref Comparison[p, i].Figure, Comparison[p, i].Symbol, Comparison[p, i].ErrorOccurred, -valDeltaX, 0);
                    }
                }

                if (maxSize > 0) deltaX += maxSize + mySpace;
            }
        }

        private static void ProcessStream(CompilerAssign SetupState, TUIRectangle SalePrice, TransformToSsa ForeignKeysSql, HtmlStylizer[,] Usings, TUIBrush FindBy)
        {
            for (int i = Usings.GetLength(1) - 2; i >= 0; i--)
            {
                for (int p = 0; p < Usings.GetLength(0); p++)
                {
                    HtmlStylizer Item = Usings[p, i];

                    if (p >= Usings.GetLength(0) || string.IsNullOrEmpty(Item.InsertSql)) continue;
                    AddLineItem(ForeignKeysSql, SalePrice, SetupState, FindBy, Usings[p, i].ExpandedSQL);
                }
            }
        }

        private void CreateOne(TUIFont PointerAddress, TUITextDecoration PortType, TUIRectangle HandlePadding, ArraySeq Employer, TransformToSsa Suspended, HtmlStylizer[,] DefaultTitle, bool EventSourcing)
        {
            for (int i = DefaultTitle.GetLength(1) - 2; i >= 0; i--)
            {
                for (int p = 0; p < DefaultTitle.GetLength(0); p++)
                {
                    HtmlStylizer Item = DefaultTitle[p, i];

                    if (p >= DefaultTitle.GetLength(0) || string.IsNullOrEmpty(Item.InsertSql)) continue;

                    TUIRectangle originalRect = Item.Figure;
                    double tempAngle = EventSourcing ? 0 : 90;
                    THFlxAlignment halignment = EventSourcing ? THFlxAlignment.center : THFlxAlignment.left;
                    TVFlxAlignment valignment = EventSourcing ? TVFlxAlignment.top : TVFlxAlignment.center;

                    StateClient.SaveState();
                    try
                    {
                        ToolEventArgs.Compile(CharSetUnicode, Suspended.AdditionRole, Employer, JsType, UpdateSubject, Item.Figure, HandlePadding, originalRect,
                            Item.Figure, 0, halignment, valignment,
                             tempAngle, Item.Warnings, new Protects(TFlxFontStyles.None), Item.NonDBFile, Item.MarkLocalA, PointerAddress, PortType, Item.VERSION, Item.Symbol,
                             Item.ErrorOccurred,1);
                    }
                    finally
                    {
                        StateClient.RestoreState();
                    }
                }
            }
        }

        private void CheckName(TUIRectangle ItemBox, bool LabelIndent, CompilerAssign OwnerEmail, CompilerAssign LineCount, TransformToSsa EmailList, HtmlStylizer[,] Transparent, double SubString)
        {
            double marginIni = EmailList.ScriptData(OwnerEmail, LineCount, SubString, !OwnerEmail.Deserialize);

            HashSet<double> drawnLines = new HashSet<double>();

            using (TUIPen pen = CheckNaming(OwnerEmail.LastWord))
            {
                for (int i = 0; i < Transparent.GetLength(1) - 1; i++)
                {
                    for (int p = 0; p < Transparent.GetLength(0); p++)
                    {
                        if (p >= Transparent.GetLength(0)) continue;

                        if (string.IsNullOrEmpty(Transparent[p, i].InsertSql)) continue;

                        if (OwnerEmail.Deserialize)
                        {
                            double colX = EmailList.ScriptData(OwnerEmail, LineCount, Transparent[p, i].Figure.Left, true);

                            if (!drawnLines.Contains(colX))
                            {
                                drawnLines.Add(colX);
                                EmailList.AdditionRole.DrawLine(pen, colX, marginIni, colX, LabelIndent ? Transparent[p, i].Figure.Bottom : Transparent[p, i].Figure.Top);
                            }
                        }
                        else
                        {
                            double rowY = EmailList.ScriptData(OwnerEmail, LineCount, Transparent[p, i].Figure.Bottom, false);

                            if (!drawnLines.Contains(rowY))
                            {
                                drawnLines.Add(rowY);
                                EmailList.AdditionRole.DrawLine(pen, marginIni, rowY, LabelIndent ? Transparent[p, i].Figure.Left : Transparent[p, i].Figure.Right, rowY);
                            }
                        }
                    }

                    if (i == 0) //Final Line
                    {
                        TUIRectangle FinalRect = FromObjectRaw(OwnerEmail.Deserialize, ItemBox, Transparent, 0, 0);

                        if (OwnerEmail.Deserialize)
                        {
                            double colY = LabelIndent ? FinalRect.Bottom : FinalRect.Top;

                            if (!drawnLines.Contains(ItemBox.Left))
                            {
                                EmailList.AdditionRole.DrawLine(pen, ItemBox.Left, marginIni, ItemBox.Left, colY);
                                drawnLines.Add(ItemBox.Left);
                            }

                            if (!drawnLines.Contains(ItemBox.Right))
                            {
                                EmailList.AdditionRole.DrawLine(pen, ItemBox.Right, marginIni, ItemBox.Right, colY);
                                drawnLines.Add(ItemBox.Right);
                            }
                        }
                        else
                        {
                            double rowX = LabelIndent ? FinalRect.Left : FinalRect.Right;

                            if (!drawnLines.Contains(ItemBox.Top))
                            {
                                EmailList.AdditionRole.DrawLine(pen, marginIni, ItemBox.Top, rowX, ItemBox.Top);
                                drawnLines.Add(ItemBox.Top);
                            }

                            if (!drawnLines.Contains(ItemBox.Bottom))
                            {
                                EmailList.AdditionRole.DrawLine(pen, marginIni, ItemBox.Bottom, rowX, ItemBox.Bottom);
                                drawnLines.Add(ItemBox.Bottom);
                            }
                        }
                    }
                }
            }
        }

        private static TUIRectangle FromObjectRaw(bool ForwardEmails, TUIRectangle SegmentCount, HtmlStylizer[,] IssuedUtc, int FooterView, int RootVisual)
        {
            for (int i = FooterView + 1; i < IssuedUtc.GetLength(0); i++)
            {
                for (int p = RootVisual; p >= 0; p--)
                {
                    if (!HasElementType(IssuedUtc[i, p], ForwardEmails)) return IssuedUtc[i, p].Figure;
                }
            }
            return ForwardEmails ? new TUIRectangle(SegmentCount.Right, SegmentCount.Bottom, 0, 0) : new TUIRectangle(SegmentCount.Left, SegmentCount.Top, 0, 0);
        }

        private static bool HasElementType(HtmlStylizer FixedLength, bool PropertyList)
        {
            if (string.IsNullOrEmpty(FixedLength.InsertSql)) return true;
            if (PropertyList && FixedLength.Figure.Left == 0) return true;
            if (!PropertyList && FixedLength.Figure.Top == 0) return true;
            return false;
        }
        #endregion

        #region Editing

        private static void TextMessage(CompilerAssign RequestEmail, int UpdateMD5, int Deployments, HtmlStylizer[,] Insertions, double DelaySign, double LowerDashes)
        {
            for (int p = 0; p < UpdateMD5; p++)
            {
                if (Deployments >= Insertions.GetLength(0) || string.IsNullOrEmpty(Insertions[Deployments, p].InsertSql)) continue;

                if (RequestEmail.Deserialize)
                {
                    Insertions[Deployments, p].Figure = new TUIRectangle((DelaySign + LowerDashes) / 2, 0, 0, 0);
                }
                else
                {
                    Insertions[Deployments, p].Figure = new TUIRectangle(0, (DelaySign + LowerDashes) / 2, 0, 0);
                }

            }
        }

        private bool GetTooltip(CompilerAssign Chrome, double DownloadPath, double AssignmentsId, out HtmlStylizer[,] Scheme)
        {
            bool hasTitle = GetUsername(Chrome);

            Scheme = null;

            if (hasTitle)
            {
                Scheme = new HtmlStylizer[Chrome.ItemIdPrompt.GetLength(0), Chrome.ItemIdPrompt.GetLength(1)];
                for (int y = 0; y < Chrome.ItemIdPrompt.GetLength(0); y++)
                {
                    for (int x = 0; x < Chrome.ItemIdPrompt.GetLength(1); x++)
                    {
                        int freq;
                        if (!LoadPackages(Chrome, y, out freq))
                        {
                            TUIColor msColor;
                            string title;
                            ResolveView(Chrome, y, x, "\n", DownloadPath, out msColor, out title);

                            Scheme[y, x] = new HtmlStylizer()
                            {
                                InsertSql = title,
                            Warnings = msColor
                        };
                        }
                    }
                }
            }
            return hasTitle;
        }

        private static bool LoadPackages(CompilerAssign ToPath, int Persistence, out int Coffeescript)
        {
            Coffeescript = 1;
            if (ToPath.CapturedName == null || ToPath.CapturedName.LabelPosition == TDataPointLabelPosition.None) return true;
            if (ToPath.LastWord != null && ToPath.LastWord.DoNotDrawLabelsIfNotDrawingAxis &&
                (ToPath.LastWord.MainAxis == null || ToPath.LastWord.MainAxis.Line == null || !ToPath.LastWord.MainAxis.Line.HasLine)) return true;

            if (ToPath.NameEscaped != null) Coffeescript = ToPath.NameEscaped.LabelFrequency;
            if (Coffeescript > 0 && Persistence % Coffeescript != 0) return true;
            return false;
        }

        private void MinimiseClick(TransformToSsa RecurringId, ArraySeq Tracking, TUIRectangle Referrer, TUIRectangle OrderbyToken, CompilerAssign OrderVersion, CompilerAssign ArrayOfArrays, TUIBrush ElseToken, double RequestTimeout, bool Balance, TUIFont InstanceType, TUITextDecoration BarValue2, TUISize ActiveElements, double SpeechRegion, int LineContent, int IsLinkMetaData, double OutputType, double IsDouble, ref string Updateable, ref string RenderContext, ref TUIColor CreatorMaps, bool ValidationData)
        {
            int freq;
            if (LoadPackages(OrderVersion, LineContent, out freq)) return;

            bool Undo = Balance ^ ArrayOfArrays.ConversationId;
            TUIColor bcolor;
            string bText;

            string separator = OrderVersion.PluginsPath ? " " : "\n";
            if (LineContent == 0) ResolveView(OrderVersion, LineContent, IsLinkMetaData, separator, OutputType, out bcolor, out bText);
            else { bText = RenderContext; bcolor = CreatorMaps; }

            ResolveView(OrderVersion, LineContent + freq, IsLinkMetaData, separator, OutputType, out CreatorMaps, out RenderContext);
            THFlxAlignment halignment = THFlxAlignment.center;
            TVFlxAlignment valignment = Balance ? TVFlxAlignment.top : TVFlxAlignment.bottom;
            if (!OrderVersion.Deserialize)
            {
                halignment = Balance ? THFlxAlignment.right : THFlxAlignment.left;
                valignment = TVFlxAlignment.center;
            }


            bool rightx;
            bool hasLimit;
            int debugMsg = TestConversion(OrderVersion, out hasLimit);
            bool automaticQuotes;
            double angle = Math.Abs(IsDouble);
            double defaultMargin = angle / 2;
            double myangle = TypeInfoSpecs.AddFileHandler(debugMsg, out automaticQuotes, false);
            double AngleIni = OrderVersion.PluginsPath ? 0 : myangle;

            if (OrderVersion.Deserialize)
            {
                if (AngleIni != 90 && AngleIni != -90)
                {
                    bool test1 = (AngleIni > 0 && Undo) || (AngleIni < 0 && !Undo);
                    bool test2 = (AngleIni > 0 && !Undo) || (AngleIni < 0 && Undo);

                    if ((test1 && !OrderVersion.NestedTypes) || (test2 && OrderVersion.NestedTypes))
                    {
                        halignment = THFlxAlignment.right;
                        defaultMargin = angle;
                    }
                    else if ((test1 && OrderVersion.NestedTypes) || (test2 && !OrderVersion.NestedTypes))
                    {
                        halignment = THFlxAlignment.left;
                        defaultMargin = 0;
                    }
                }
                else
                {
                    if (!Balance) valignment = TVFlxAlignment.bottom; //When text is vertical, changing valignment is taken as changing halignment.
                }
            }
            else
            {
                if (myangle != 90 && myangle != -90)
                {
                    bool test1 = (myangle > 0 && Undo) || (myangle < 0 && !Undo);
                    bool test2 = (myangle > 0 && !Undo) || (myangle < 0 && Undo);

                    if ((test1 && !OrderVersion.NestedTypes) || (test2 && OrderVersion.NestedTypes))
                    {
                        valignment = TVFlxAlignment.top;
                        defaultMargin = 0;
                    }
                    else if ((test1 && OrderVersion.NestedTypes) || (test2 && !OrderVersion.NestedTypes))
                    {
                        valignment = TVFlxAlignment.bottom;
                        defaultMargin = angle;
                    }
                }
                else
                {
                    if (!Balance) halignment = THFlxAlignment.right;  //When text is vertical, changing valignment is taken as changing halignment.
                }
            }


            double sinus = Math.Sin(myangle * Math.PI / 180);
            double cosinus = Math.Cos(myangle * Math.PI / 180);

            IndexInfo withControl = IndexInfo.TypeofGenList;
            GetGateCount withGenerator = GetGateCount.Coral;
            TypeInfoSpecs.CheckTimeout(halignment, ref withControl, out rightx);
            TypeInfoSpecs.VisitElement(valignment, myangle, ref withGenerator);

            int step = freq;
            TTextAndUnicodeInfo DeletedSize;
            TUISize reqsize;
            AppBase nlines;
            ProxyBehavior gotRightAnswer;
            TUIRectangle rect = GetRegisters(RecurringId, Tracking, Referrer, OrderbyToken, OrderVersion, ArrayOfArrays, RequestTimeout, InstanceType, ActiveElements, SpeechRegion, Undo, step, defaultMargin, angle, bText, myangle, automaticQuotes, LineContent, out DeletedSize, out reqsize, out nlines, out gotRightAnswer);
            if (nlines.IsLocal && string.IsNullOrEmpty(Updateable) && string.IsNullOrEmpty(RenderContext) && freq == 1)
            {
                step = 4;
                rect = GetRegisters(RecurringId, Tracking, Referrer, OrderbyToken, OrderVersion, ArrayOfArrays, RequestTimeout, InstanceType, ActiveElements, SpeechRegion, Undo, step, defaultMargin, angle, bText, myangle, automaticQuotes, LineContent, out DeletedSize, out reqsize, out nlines, out gotRightAnswer);
            }

            Updateable = bText;
            if (nlines.Count <= 0) return;

            if (nlines.IsLocal && !hasLimit && OrderVersion.StartTimeUtc != 45 && ValidationData)
            {
                OrderVersion.StartTimeUtc = 45;
                return;
            }

            double[] deltaX;
            double[] deltaY;
            TUIRectangle mod = ToolEventArgs.AppendResults(out deltaX, out deltaY, DeletedSize, withGenerator, ref withControl, 0, myangle, rect, 0, reqsize, rightx, automaticQuotes, sinus, cosinus, nlines, CharSetUnicode.Linespacing, valignment, false);

            mod = ParseThousands(OrderVersion, Balance, ActiveElements, mod, rect, ref deltaX, ref deltaY, LineContent);

            AddKeyToIndex(ref OrderVersion.UriBaseV2, mod);

            mod = GetCompilation(RecurringId, OrderVersion, ArrayOfArrays, mod, nlines, sinus, cosinus, ref deltaX, ref deltaY);
            AddLineItem(RecurringId, Referrer, OrderVersion, ElseToken, mod);
            AddKeyToIndex(ref OrderVersion.Pseudo, mod);

            ToolEventArgs.Compile(CharSetUnicode, RecurringId.AdditionRole, Tracking, JsType, UpdateSubject, mod, Referrer, mod, mod, 0, halignment, valignment, myangle, bcolor, new Protects(TFlxFontStyles.None), reqsize, nlines, InstanceType, BarValue2, gotRightAnswer, deltaX, deltaY, 1D);
        }

        private static void AddLineItem(TransformToSsa Statuses, TUIRectangle WorkersHandler, CompilerAssign ModifierType, TUIBrush ParsedOperator, TUIRectangle SizeLimit)
        {
            if (ModifierType.CapturedName != null && ModifierType.CapturedName.BackgroundMode == TBackgroundMode.Opaque)
            { //skip areas that are outside the visible rectangle.
                if (SizeLimit.Right <= WorkersHandler.Left) return;
                if (SizeLimit.Left >= WorkersHandler.Right) return;
                if (SizeLimit.Top >= WorkersHandler.Bottom) return;
                if (SizeLimit.Bottom <= WorkersHandler.Top) return;

                Statuses.AdditionRole.FillRectangle(ParsedOperator, SizeLimit);
            }
        }

        private static TUIRectangle ParseThousands(CompilerAssign InlineResults, bool Member2, TUISize InKeyword, TUIRectangle RParToken, TUIRectangle Broadcast, ref double[] IsDisabled, ref double[] ImageLoader, int Nearest)
        {
            TUIRectangle paddedRect = RParToken;
            if (InlineResults.Deserialize && InlineResults.PluginsPath)
            {
                if (Nearest == 0) { ToolEventArgs.OnCodeChanging(ref paddedRect, IsDisabled, ImageLoader, 0, -RParToken.Height); return paddedRect; }
                double numColumns = InlineResults.ExceptionRef - InlineResults.OwnerTree + 1;
                double ixLabelPosition = InlineResults.NestedTypes ? -1 : 1;

                if (Nearest * 2 < numColumns) ToolEventArgs.OnCodeChanging(ref paddedRect, IsDisabled, ImageLoader, ixLabelPosition * RParToken.Width / 2, -RParToken.Height / 2);
                else if (Nearest * 2 > numColumns) ToolEventArgs.OnCodeChanging(ref paddedRect, IsDisabled, ImageLoader, -ixLabelPosition * RParToken.Width / 2, -RParToken.Height / 2);
                return paddedRect;
            }
            else
            {
                if (InlineResults.Deserialize && !Member2) ToolEventArgs.OnCodeChanging(ref paddedRect, IsDisabled, ImageLoader, 0, -Broadcast.Height - InKeyword.Height * 1.6);
                if (!InlineResults.Deserialize && Member2) ToolEventArgs.OnCodeChanging(ref paddedRect, IsDisabled, ImageLoader, -Broadcast.Width - InKeyword.Width * 2, 0);
            }

            return paddedRect;
        }

        private static TUIRectangle GetCompilation(TransformToSsa AllocSize, CompilerAssign ProjectItems, CompilerAssign ByteCount, TUIRectangle ParentNode, AppBase CanSet, double PropertyB, double CatchType, ref double[] IsUserDefined, ref double[] Int64Value)
        {
            TUIRectangle paddedRect = ParentNode;
            if (ProjectItems.PluginsPath)
            {
                if (ProjectItems.Deserialize || AllocSize.AdditionRole is PluginFinder) return paddedRect;
                if (ProjectItems.NestedTypes)
                {
                    TUIRectangle lastRectangle = AllocSize.FixedString;
                    double offset = lastRectangle.Top;
                    double yO = lastRectangle.Bottom + offset - paddedRect.Top - paddedRect.Bottom;
                    ToolEventArgs.OnCodeChanging(ref paddedRect, IsUserDefined, Int64Value, 0, yO);
                }
                return paddedRect;
            }

            if (ByteCount.NestedTypes || ProjectItems.NestedTypes)
                AllocSize.StopUsingMock(ProjectItems, ByteCount, ref paddedRect, ref IsUserDefined, ref Int64Value, CanSet, PropertyB, CatchType);
            return paddedRect;
        }

        private TUIRectangle GetRegisters(TransformToSsa Accept, ArraySeq IsMandatory, TUIRectangle SenderFactory, TUIRectangle HasClrType, CompilerAssign ArrayItemCount, CompilerAssign EventDate, double Bodies, TUIFont PostProperty, TUISize TaskQueue, double Repeatcount, bool TrackingCommit, int Append, double SubjectFormat, double UnknownSender, string ResponseCodec, double DataSubtype, bool UseV1MD5, int ImageName, out TTextAndUnicodeInfo DeletedSize, out TUISize RequestedSeats, out AppBase StateValue, out ProxyBehavior AverageRating)
        {
            TUIRectangle rect;
            if (ArrayItemCount.Deserialize)
            {
                if (ArrayItemCount.PluginsPath)
                {
                    TPointF o = new TPointF((HasClrType.Left + HasClrType.Right) / 2, (HasClrType.Top + HasClrType.Bottom) / 2);
                    TPointF p = new TPointF(o.X, HasClrType.Top - 2 * JsType);

                    double numColumns = ArrayItemCount.ExceptionRef - ArrayItemCount.OwnerTree + 1;
                    double phi = -(ImageName / numColumns) * 2 * Math.PI;

                    if (ArrayItemCount.NestedTypes)
                        phi = -phi;

                    double cos = Math.Cos(phi);
                    double sin = Math.Sin(phi);

                    TPointF ret = ProjectionsGet(o, sin, cos, p);
                    rect = new TUIRectangle(ret.X - UnknownSender / 2, ret.Y, UnknownSender, HasClrType.Height);
                }
                else
                {
                    double finalY = Bodies;
                    Accept.FromNamespace(EventDate, ref finalY, 0);

                    double rspace = TaskQueue.Height - StateClient.FontLinespacing(PostProperty) - StateClient.FontDescent(PostProperty);
                    double m = Bodies + rspace;
                    double n = TrackingCommit ? SenderFactory.Bottom - (finalY + rspace) : finalY - rspace - SenderFactory.Top;
                    rect = new TUIRectangle(Repeatcount - Append * SubjectFormat, m, Append * UnknownSender, n);
                }


            }
            else
            {
                double finalX = Bodies;
                Accept.TestDistinctE(EventDate, ref finalX, 0);
                double reS = TrackingCommit ? finalX - TaskQueue.Width - SenderFactory.Left : SenderFactory.Right - finalX - TaskQueue.Width;
                rect = new TUIRectangle(Bodies + TaskQueue.Width, Repeatcount - Append * SubjectFormat, reS, Append * UnknownSender);
            }

            DeletedSize = new TTextAndUnicodeInfo(new TRichString(ResponseCodec), TFlxReadingOrder.Context);

            ToolEventArgs.TestOut(Accept.AdditionRole, IsMandatory, JsType, rect, 0, true, DataSubtype, UseV1MD5, DeletedSize, PostProperty, null, out RequestedSeats, out StateValue, out AverageRating);

            return rect;
        }

        private static int TestConversion(CompilerAssign SyncingFolder, out bool Chunks)
        {
            int? orientedTextValue = null;
            if (SyncingFolder.CapturedName != null) orientedTextValue = SyncingFolder.CapturedName.Rotation;
            Chunks = orientedTextValue != null;

            if (orientedTextValue == null) return LoadPackage(SyncingFolder);
            else return (int)orientedTextValue;
        }

        private static int LoadPackage(CompilerAssign ErrorSubcode)
        {
            if (!ErrorSubcode.Deserialize) return 0;
            return ErrorSubcode.StartTimeUtc;
        }

        private static void AddKeyToIndex(ref ZoomBlurData VisibleObjects, TUIRectangle AString)
        {
            if (VisibleObjects.TransEnd == null || VisibleObjects.TransEnd > AString.Left) VisibleObjects.TransEnd = AString.Left;
            if (VisibleObjects.Search == null || VisibleObjects.Search > AString.Top) VisibleObjects.Search = AString.Top;
            if (VisibleObjects.Comparisons == null || VisibleObjects.Comparisons < AString.Right) VisibleObjects.Comparisons = AString.Right;
            if (VisibleObjects.ReadingMode == null || VisibleObjects.ReadingMode < AString.Bottom) VisibleObjects.ReadingMode = AString.Bottom;
        }
        #endregion
        #endregion
        #region Public Methods
        /// <summary>
        /// Gets a visible title and color from a variable in a shape.
        /// </summary>
        internal override void ResolveView(CompilerAssign CaretBlinkTime, int Severity, int ShowEmails, string ParameterCount, double Direction, out TUIColor MapValue, out string PostField)
        {
            PostField = null;
            MapValue = CharSetUnicode.GetColorTheme(TThemeColor.Dark1).ToColor(CharSetUnicode);

            if (CaretBlinkTime == null) CaretBlinkTime = new CompilerAssign(1, 1, 1, 1, false, false, false, false);

            if (CaretBlinkTime.CapturedName != null) { MapValue = CaretBlinkTime.CapturedName.LabelColor.ToColor(CharSetUnicode); }

            string svar = ReaderRead(CaretBlinkTime, Severity, ShowEmails);

            if (string.IsNullOrEmpty(svar))
                svar = CompileImpl(CaretBlinkTime.FdStatic, CaretBlinkTime.FixedYear, CaretBlinkTime, RootNode);

            if (CaretBlinkTime.ItemIdPrompt == null)
            {
                double dbl = CaretBlinkTime.CommandCaches ? Math.Pow(CaretBlinkTime.AttachButton, CaretBlinkTime.InitCount + Severity * Direction) : CaretBlinkTime.OwnerTree + Severity * Direction;
                if (CaretBlinkTime.RpElement) dbl = OuterDest.GetHostAddress(CaretBlinkTime.OwnerTree, CaretBlinkTime.QuotedString, (int)Direction * Severity, CharSetUnicode.OptionsDates1904);

                bool hasPercent;
                bool hasParenthesis;
                int decimals;
                TRichString val = IListSetItem(dbl, svar, ref MapValue, CharSetUnicode, out hasPercent, out hasParenthesis, out decimals, false);

                if (CaretBlinkTime.MinRadix && decimals > 0) val = TestQRTZNET152(dbl / 100, svar, ref MapValue, CharSetUnicode, false);

                PostField = val == null ? string.Empty : val.ToString(CultureInfo.CurrentCulture);
                if (CaretBlinkTime.MinRadix && decimals == 0) PostField = PostField + "%";
            }
            else
            {
                TestIPv6(CaretBlinkTime, Severity, ShowEmails, ParameterCount, Direction, ref MapValue, out PostField, svar);
            }
        }

        private void TestIPv6(CompilerAssign BoolNull, int UserID, int HasFixedSize, string LastChangeDate, double PrimaryKey, ref TUIColor LogOnMode, out string Desription, string RatingCount)
        {
            int x = (int)(UserID * PrimaryKey);
            if (x >= BoolNull.ItemIdPrompt.GetLength(0))
            {
                Desription = string.Empty;
                return;
            }

            if (HasFixedSize >= 0)
            {
                if (HasFixedSize >= BoolNull.ItemIdPrompt.GetLength(1))
                {
                    Desription = "";
                    return;
                }
                Desription = PartitionKind.FileHandler(TestQRTZNET152(BoolNull.ItemIdPrompt[x, HasFixedSize], RatingCount, ref LogOnMode, CharSetUnicode, false));
                return;
            }

            Desription = "";
            for (int p = 0; p < BoolNull.ItemIdPrompt.GetLength(1); p++)
            {
                int y = LastChangeDate != " " ? BoolNull.ItemIdPrompt.GetLength(1) - 1 - p : p;

                RatingCount = ReaderRead(BoolNull, UserID, y);
                if (string.IsNullOrEmpty(RatingCount))
                    RatingCount = CompileImpl(BoolNull.FdStatic, BoolNull.FixedYear, BoolNull, RootNode);

                if (Desription != "") Desription = Desription + LastChangeDate;
                Desription = Desription + PartitionKind.FileHandler(TestQRTZNET152(BoolNull.ItemIdPrompt[x, y], RatingCount, ref LogOnMode, CharSetUnicode, false));
            }

        }

        private static TRichString TestQRTZNET152(object TheCookie, string WriteConcern, ref TUIColor Configurates, ExcelFile Member5, bool ReservationId)
        {
            bool Siblings;
            bool OtherIds;
            int Package;

            return IListSetItem(TheCookie, WriteConcern, ref Configurates, Member5, out Siblings, out OtherIds, out Package, ReservationId);
        }

        private static TRichString IListSetItem(object ResolvedLinkTo, string HasSetter, ref TUIColor AutoSort, ExcelFile IsLocalHoliday, out bool Siblings, out bool OtherIds, out int Package, bool Dropped)
        {
            TAdaptativeFormats adaptativeFormats;
            return TFlxNumberFormat.IsPluginLoaded(ResolvedLinkTo, HasSetter, ref AutoSort, IsLocalHoliday, default(Disable), out Siblings, out OtherIds, out Package, out adaptativeFormats, Dropped, "", false);
        }

        private static string ReaderRead(CompilerAssign Hierarchical, int FilteredItems, int IoTHubDeviceId)
        {
            if (!Hierarchical.RequestFormKey && !GetUsername(Hierarchical)) return null;
            if (Hierarchical.YOrigin == null) return null;
            if (FilteredItems >= Hierarchical.YOrigin.GetLength(0)) return null;
            if (IoTHubDeviceId >= Hierarchical.YOrigin.GetLength(1)) return null;
            if (IoTHubDeviceId < 0) return null;
            return Hierarchical.YOrigin[FilteredItems, IoTHubDeviceId];
        }

        private void GetSerializer(TransformToSsa Picture, TUIRectangle DoubleN, CompilerAssign LocalInfo, CompilerAssign CuisinesIndian, double AllTargets)
        {
            if (LocalInfo.LastWord != null)
            {
                using (TUIPen pen = CheckNaming(LocalInfo.LastWord))
                {
                    WriteStream(Picture, pen, DoubleN, DoubleN, AllTargets, CuisinesIndian, LocalInfo, JoinClause.OffCod);
                }
            }
        }
        #endregion
    }
}
