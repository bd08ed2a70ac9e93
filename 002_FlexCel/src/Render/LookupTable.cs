#if (MONOTOUCH)
using FlexCel.Core;

using UIKit;
using Foundation;
using CoreFoundation;
using CoreAnimation;
using ObjCRuntime;
using CoreGraphics;

#else

using FlexCel.Core;

#if (WPF)

using System.Windows;
using System.Windows.Media;

#elif (COCOA)

using CoreGraphics;

#else
using System.Drawing;
using System.Drawing.Text;


#endif

#endif




using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal static class LookupTable
	{
        #region Geometry and Color Helpers

        /// <summary>
        /// Intersects a region.
        /// </summary>
        private static bool TestGrayscale(TUIRectangle SortColumn, TUIRectangle GetMerchNo, out TUIRectangle EndRegexType)
        {
            EndRegexType = TUIRectangle.FromLTRB(
                    Math.Max(SortColumn.Left, GetMerchNo.Left),
                    Math.Max(SortColumn.Top, GetMerchNo.Top),
                    Math.Min(SortColumn.Right, GetMerchNo.Right),
                    Math.Min(SortColumn.Bottom, GetMerchNo.Bottom)
                );
            return EndRegexType.Left < EndRegexType.Right - 0.001 && EndRegexType.Top < EndRegexType.Bottom - 0.001;
        }

        private static TUIColor DryRunTypeMap(ExcelFile Xls, TExcelColor TypeTag)
        {
            return TypeTag.ToColor(Xls, Colors.Black);
        }
        #endregion



        #region Rendering Helpers

        internal static TRichString TestMultiply(TRichString MessageCount, bool DasNetBtn, TFlxReadingOrder EcsDescription, GotoDefault FlyString)
        {
            if (!DasNetBtn || MessageCount == null || MessageCount.Length < 2) return MessageCount;
            string ThrowIfns = FlyString.TestMySql109(MessageCount.Value);
            if (string.Equals(MessageCount.Value, ThrowIfns, StringComparison.Ordinal)) return MessageCount;
            return new TRichString(ThrowIfns);
        }


        internal static ContinueOrigin CountFrom(ContinueOrigin AssociatedState, bool GeneratorId, ExcelFile CurrentCellPosition, TUIFont WriterTypeName, TUITextDecoration RootPaths, TUIColor DefaultLocale, double cachedPositions)
        {
            if (!GeneratorId || AssociatedState == null || AssociatedState.FnDo12 == null || AssociatedState.ScfEnergy < 2)
                return AssociatedState;

            sbyte Alignment = -1;
            switch (AssociatedState.NameContains())
            {
                case TFlxReadingOrder.Context:
                    Alignment = -1;
                    break;
                case TFlxReadingOrder.LeftToRight:
                    Alignment = 0;
                    break;
                case TFlxReadingOrder.RightToLeft:
                    Alignment = 1;
                    break;
            }

            ChildClass Bd = new ChildClass(AssociatedState.FnDo12.Value, Alignment);

            int[] CookieTruncate = new int[] { AssociatedState.ScfEnergy };
            int[] RequestContinue = Bd.DecompileQuery(CookieTruncate);
            sbyte[] StagsTypes = Bd.IsExpression;

            #region Quick Exit
            bool AllCosnecutive = true;
            for (int PsModuleFullPath = 0; PsModuleFullPath < RequestContinue.Length; PsModuleFullPath++)
            {
                if (RequestContinue[PsModuleFullPath] != PsModuleFullPath)
                {
                    AllCosnecutive = false;
                    break;
                }
            }

            if (AllCosnecutive) return AssociatedState;
            #endregion

            char[] Tokens = new char[RequestContinue.Length];
            List<TRTFRun> DlxConstraints = new List<TRTFRun>();

            int LastStyle = -1;
            int CachedRunCount = AssociatedState.FnDo12.RTFRunCount;

            for (int IsTick = 0; IsTick < Tokens.Length; IsTick++)
            {
                Tokens[IsTick] = ConsoleRunHost.InternalCreate(AssociatedState.FnDo12[RequestContinue[IsTick]], FreeLibrary(StagsTypes[RequestContinue[IsTick]]));
                int RtfRun = AssociatedState.FnDo12.GetFontForChar(RequestContinue[IsTick]);

                if (RtfRun == -1 && IsTick > 0)
                {
                    int WxFontIndex = SetOptions(CurrentCellPosition, WriterTypeName, DefaultLocale, RootPaths, cachedPositions);

                    if (LastStyle != WxFontIndex)
                    {
                        if (WxFontIndex >= 0)
                            DlxConstraints.Add(new TRTFRun(IsTick, WxFontIndex));

                        LastStyle = WxFontIndex;
                    }
                }

                if (RtfRun >= 0 && RtfRun < CachedRunCount)
                {
                    int FontIndex = AssociatedState.FnDo12.RTFRun(RtfRun).FontIndex;

                    if (LastStyle != FontIndex)
                    {
                        if (FontIndex >= 0) DlxConstraints.Add(new TRTFRun(IsTick, FontIndex));
                        LastStyle = FontIndex;
                    }
                }
            }

            return new ContinueOrigin(new TRichString(new string(Tokens), DlxConstraints, CurrentCellPosition), AssociatedState.Flyweight);
        }

        private static bool FreeLibrary(sbyte WertFontStartIndex)
        {
            return WertFontStartIndex >= 3 && WertFontStartIndex <= 6;
        }


        private static int SetOptions(ExcelFile LastObjectPed, TUIFont UserOptions, TUIColor TotalAmount, TUITextDecoration ShapeType, double ResultHandle)
        {
            TFlxFont FlxFont = ExcelFont.CreateFont(UserOptions, TotalAmount, ShapeType, ResultHandle);
            int RtfFontIndex = LastObjectPed.AddFont(FlxFont);

            return RtfFontIndex;
        }
        #endregion

        internal static void SetReadRole(ref TUIRectangle MaxLevel, double[] EndPoint, double[] FilePathUtf16, double HighCreateTime, double UwpManager)
        {
            MaxLevel.Offset(HighCreateTime, UwpManager);
            for (int FnListClose = 0; FnListClose < EndPoint.Length; FnListClose++)
            {
                EndPoint[FnListClose] += HighCreateTime;
                FilePathUtf16[FnListClose] += UwpManager;
            }

        }

        /// <summary>
        /// Returns the maximum width of this rotated text.
        /// </summary>
        private static double MapWithRemap2(ref TUIRectangle Rect, double MasterStatic, double DownArrows, double SelfDefinededSyntax)
        {
            if (DownArrows == 0) return Rect.Right - Rect.Left - 2 * MasterStatic;
            double SinAngle = Math.Sin(DownArrows * Math.PI / 180);
            double CosAngle = Math.Cos(DownArrows * Math.PI / 180);
            return (Rect.Height - 2 * MasterStatic - SelfDefinededSyntax * CosAngle ) / Math.Abs(SinAngle);
        }


        #region DrawString
        internal static void GetScale(global::FlexCel.Core.DbiDbgHdr Og, SubClass Nk, double SkTypeface, TUIRectangle Rect, double PerPageVar, bool MplSupported, double FooDate, bool FooModel, ContinueOrigin Vu, TUIFont FooFont, TAdaptativeFormats FooValues, out TUISize MpcCt, out FileScanJob OtherValues, out LetExpr FooExpr)
        {
            MpcCt = new TUISize();
            OtherValues = new FileScanJob();
            FooExpr = new LetExpr();
            double Smr;
            if (MplSupported || FooModel)
            {
                double MyArray;
                double FinalBValue = EventFilter.AssertHelper(Og, Nk, SkTypeface, FooFont, ContinueOrigin.Ckfinite, out MyArray).Height;

                Smr = MapWithRemap2(ref Rect, PerPageVar, FooDate, FinalBValue);
                EventFilter.ToCairoColor(Og, Nk, SkTypeface, Vu, FooFont, Smr, OtherValues, out MpcCt, FooModel, FooExpr, FooValues);
            }
            else
            {
                OtherValues.Add(new SetChannel(Vu, false, 0, 0, FooValues));
                double RuleManager = 0;
                MpcCt = EventFilter.AssertHelper(Og, Nk, SkTypeface, FooFont, Vu, out RuleManager);
                OtherValues[0].Parrot = MpcCt.Width;
                OtherValues[0].TableTriggers = MpcCt.Height;


                Smr = MapWithRemap2(ref Rect, PerPageVar, FooDate, MpcCt.Height);
                FooExpr.Add(RuleManager);
            }

            if (FooValues != null && FooValues.WildcardPos >= 0)
            {
                Smr -= 2 * PerPageVar;
                if (!FooModel) GetRecordCount(Og, Nk, SkTypeface, FooFont, Smr, OtherValues, ref MpcCt);
            }

        }

        private static void GetRecordCount(global::FlexCel.Core.DbiDbgHdr Og, SubClass Nk, double SkTypeface, TUIFont FooFont, double Smr, FileScanJob OtherValues, ref TUISize MpcCt)
        {
            SetChannel Copy = null;
            foreach (SetChannel History in OtherValues)
            {
                if (History.IsEnumeration == null || History.IsEnumeration.FnDo12.RTFRunCount > 0)
                {
                    return;
                }

                if (History.OpenDefault != null && History.OpenDefault.WildcardPos >= 0)
                {
                    Copy = History;
                    break;
                }
            }

            if (Copy == null)
            {
                return;
            }

            MemberFullName(Og, Nk, SkTypeface, FooFont, Smr, ref MpcCt, Copy);
        }


        internal static void MemberFullName(global::FlexCel.Core.DbiDbgHdr Og, SubClass Nk, double SkTypeface, TUIFont FooFont, double Smr, ref TUISize MpcCt, SetChannel Copy)
        {
            if (Copy == null || Copy.OpenDefault == null) return;

            int Ind = Copy.OpenDefault.WildcardPos;
            if (Ind < 0) return;

            string Text = Copy.IsEnumeration.ToString();
            string RepeatInd = string.Empty + Text[Ind];
            if (EnumeratorSeq.GetDocuments(Text, Ind))
            {
                if (Ind + 1 < Text.Length) RepeatInd += Text[Ind + 1];
            }
            string FullText = Text;

            Text = Text.Remove(Ind, RepeatInd.Length);
            string LargestText = Text;
            double LargestW;
            double SmallestW = Copy.Parrot;

            int Ctrl = 0;
            do
            {
                double VtDescent;
                LargestW = EventFilter.AssertHelper(Og, Nk, SkTypeface, FooFont, new ContinueOrigin(new TRichString(Text), Copy.IsEnumeration.Flyweight), out VtDescent).Width;
                if (LargestW < Smr)
                {
                    LargestText = Text;
                    SmallestW = LargestW;
                    Text = Text.Insert(Ind, RepeatInd);
                }
                Ctrl++;
            } while (Ctrl <= 1000 && LargestW < Smr);

            Copy.IsEnumeration = new ContinueOrigin(new TRichString(LargestText), Copy.IsEnumeration.Flyweight);

            if (FullText.Length > LargestText.Length)
                Copy.OpenDefault.AddQueryInputs(Ind, FullText.Length - LargestText.Length);

            if (FullText.Length < LargestText.Length)
                Copy.OpenDefault.TaggedWarning(Ind, LargestText.Length - FullText.Length);



            Copy.Parrot = SmallestW;
            if (MpcCt.Width < SmallestW) MpcCt.Width = SmallestW;
        }




        #endregion
        #region DrawChannelElement
        internal static TUIRectangle EmitOperator(out double[] Border, out double[] DeleteRole, ContinueOrigin CurrentDispatcher, AXUtilities QueueServerPrefix, ref UnionEnitity QueueServerName, double EqInitialMajor, double MaxValue, TUIRectangle VmmInterfaceVersionDWord, double DataOwner, TUISize FileNameDispRefSetThreadDescriptionskAccessibilityElementsReportToFunc, bool SendString, bool MValidateDomain, double GetDefaultDateTime, double SunDown, FileScanJob ScriptList, double MissingBecause, TVFlxAlignment PathToLink, bool UserProfile)
        {
            double LastErr = PathToLink == TVFlxAlignment.distributed || PathToLink == TVFlxAlignment.justify ? 1 : MissingBecause;

            Border = new double[ScriptList.Count];
            DeleteRole = new double[ScriptList.Count];

            if (MaxValue == 0)
                return DecrementTest(Border, DeleteRole, QueueServerPrefix, ref QueueServerName, EqInitialMajor, ref VmmInterfaceVersionDWord, DataOwner, ref FileNameDispRefSetThreadDescriptionskAccessibilityElementsReportToFunc, SendString, MValidateDomain, CurrentDispatcher.MinSize, ScriptList, LastErr);


            return OnAttached(Border, DeleteRole, QueueServerPrefix, QueueServerName, MaxValue, ref VmmInterfaceVersionDWord, DataOwner, SendString, GetDefaultDateTime, SunDown, ScriptList, LastErr, UserProfile);
        }


        private static TUIRectangle DecrementTest(double[] UserRoleAllowedActions, double[] AllowAdd, AXUtilities TargetType, ref UnionEnitity Resolved, double ExistingScriptWithName, ref TUIRectangle ByArray, double ByteArrayKeyIdentifier, ref TUISize FileType, bool ProcTokenQuery, bool CreateDatabase, bool SetDisable, FileScanJob SignalRunnable, double LdapValue)
        {
            double ConsumeArc = 0;
            double Color2Index = 0;

            double ClockUnits = AllowAdd.Length < 1 ? FileType.Height : SignalRunnable[AllowAdd.Length - 1].TableTriggers + (FileType.Height - SignalRunnable[AllowAdd.Length - 1].TableTriggers) * LdapValue;
            for (int FnListClose = 0; FnListClose < UserRoleAllowedActions.Length; FnListClose++)
            {
                switch (TargetType)
                {
                    case AXUtilities.RootPath:
                        AllowAdd[FnListClose] = ConsumeArc + ByArray.Top + ByteArrayKeyIdentifier + SignalRunnable[FnListClose].TableTriggers;
                        break;
                    case AXUtilities.Compressed:
                        AllowAdd[FnListClose] = ConsumeArc + (ByArray.Top + ByArray.Bottom - ClockUnits) / 2 + SignalRunnable[FnListClose].TableTriggers;
                        break;
                    default:
                        AllowAdd[FnListClose] = ConsumeArc + ByArray.Bottom - ByteArrayKeyIdentifier - ClockUnits + SignalRunnable[FnListClose].TableTriggers;
                        break;
                }
                ConsumeArc += SignalRunnable[FnListClose].TableTriggers * LdapValue;

                UnionEnitity QueueServerPool = Resolved;
                if (ProcTokenQuery)
                {
                    if (SetDisable) { QueueServerPool = UnionEnitity.Runtime; Resolved = QueueServerPool; }
                    if (CreateDatabase) { QueueServerPool = UnionEnitity.SequentialId; Resolved = QueueServerPool; }
                }

                switch (QueueServerPool)
                {
                    case UnionEnitity.SequentialId:
                        UserRoleAllowedActions[FnListClose] = (ByArray.Left + ByArray.Right - SignalRunnable[FnListClose].Parrot) / 2;
                        break;
                    case UnionEnitity.Runtime:
                        UserRoleAllowedActions[FnListClose] = ByArray.Right - ByteArrayKeyIdentifier - SignalRunnable[FnListClose].Parrot - ExistingScriptWithName;
                        break;
                    default:
                        UserRoleAllowedActions[FnListClose] = ByArray.Left + ByteArrayKeyIdentifier + 0.72 + ExistingScriptWithName;
                        break;
                }
                if (FnListClose == 0 || Color2Index > UserRoleAllowedActions[FnListClose])
                    Color2Index = UserRoleAllowedActions[FnListClose];
            }

            return new TUIRectangle(Color2Index, AllowAdd.Length < 1 ? ByArray.Top + ByteArrayKeyIdentifier : AllowAdd[0] - SignalRunnable[0].TableTriggers, FileType.Width, ClockUnits);

        }
        private static TUIRectangle OnAttached(double[] AssemblyAttributeAttribute, double[] VsMacrosDir, AXUtilities LocSystemRuntimeName, UnionEnitity WorkingOnMainSln, double CurrentDbg, ref TUIRectangle CustomToken, double NumberOfSteps, bool ScopeID, double StrMinute, double PerHundredOverhead, FileScanJob HandlerToken, double MaximumQueryCount, bool Animated)
        {
            UnionEnitity MeasureStep = WorkingOnMainSln;
            if (ScopeID)
            {
                if (CurrentDbg == 90) MeasureStep = UnionEnitity.Runtime;
                else if (CurrentDbg > 0) MeasureStep = UnionEnitity.GetTargetName;
                else if (CurrentDbg != -90) MeasureStep = UnionEnitity.Runtime;
                else MeasureStep = UnionEnitity.GetTargetName;

                if (Animated)
                {
                    if (MeasureStep == UnionEnitity.Runtime) MeasureStep = UnionEnitity.GetTargetName;
                    else if (MeasureStep == default(UnionEnitity)) MeasureStep = UnionEnitity.Runtime;
                }
            }

            double ExportKey = 0;
            double SeNumber = 0;
            double S3MimeMaximumValue = 0;
            double S3ProviderLastMimeMaximumValue = 0;

            for (int FnListClose = 0; FnListClose < HandlerToken.Count; FnListClose++)
            {
                double FilenameInDataFirstLastY = HandlerToken[FnListClose].TableTriggers * PerHundredOverhead;
                double TrailingUnPaddedLineCount = System.Math.Abs(HandlerToken[FnListClose].Parrot * StrMinute) + FilenameInDataFirstLastY;

                switch (LocSystemRuntimeName)
                {
                    case AXUtilities.RootPath:
                        VsMacrosDir[FnListClose] = CustomToken.Top + NumberOfSteps + TrailingUnPaddedLineCount;
                        break;
                    case AXUtilities.Compressed:
                        VsMacrosDir[FnListClose] = (CustomToken.Top + CustomToken.Bottom + TrailingUnPaddedLineCount) / 2;
                        break;
                    default:
                        VsMacrosDir[FnListClose] = CustomToken.Bottom - NumberOfSteps;
                        break;
                }
                if (CurrentDbg < 0) VsMacrosDir[FnListClose] -= TrailingUnPaddedLineCount;


                double StructXmlThisInfra = HandlerToken[FnListClose].Parrot * PerHundredOverhead;
                double EndOffsetInFileId = HandlerToken[FnListClose].TableTriggers * StrMinute;

                if (FnListClose > 0)
                {
                    int BarText = CurrentDbg > 0 ? FnListClose : FnListClose - 1;
                    double TabText = HandlerToken[BarText].TableTriggers / StrMinute;
                    ExportKey += TabText;
                }
                AssemblyAttributeAttribute[FnListClose] = ExportKey;

                if (FnListClose > 0) AssemblyAttributeAttribute[FnListClose] += (VsMacrosDir[0] - VsMacrosDir[FnListClose]) * PerHundredOverhead / StrMinute;

                double TabNameMaximum;
                if (MeasureStep == UnionEnitity.SequentialId)
                {
                    TabNameMaximum = AssemblyAttributeAttribute[FnListClose] + StructXmlThisInfra;
                    if (TabNameMaximum > S3MimeMaximumValue || FnListClose == 0) S3MimeMaximumValue = TabNameMaximum;

                    double VSysTestLinkMaximum = AssemblyAttributeAttribute[FnListClose] - System.Math.Abs(EndOffsetInFileId);
                    if (VSysTestLinkMaximum < S3ProviderLastMimeMaximumValue || FnListClose == 0)
                        S3ProviderLastMimeMaximumValue = VSysTestLinkMaximum;

                    if (FnListClose == HandlerToken.Count - 1)
                    {
                        if (CurrentDbg > 0)
                        {
                            double EditTestInput = HandlerToken[0].TableTriggers * StrMinute;
                            SeNumber = (CustomToken.Left + CustomToken.Right - (S3MimeMaximumValue - S3ProviderLastMimeMaximumValue)) / 2 + EditTestInput;
                        }
                        else
                        {
                            double MoreCollapsedExtNameIdVersion = (HandlerToken[0].Parrot * PerHundredOverhead);
                            SeNumber = (CustomToken.Left + CustomToken.Right + (S3MimeMaximumValue - S3ProviderLastMimeMaximumValue)) / 2 - MoreCollapsedExtNameIdVersion;
                        }
                    }

                    continue;
                }

                if (MeasureStep == UnionEnitity.Runtime)
                {
                    double RightEdge = AssemblyAttributeAttribute[FnListClose] + StructXmlThisInfra;
                    if (RightEdge > S3MimeMaximumValue || FnListClose == 0)
                    {
                        S3MimeMaximumValue = RightEdge;
                        SeNumber = CustomToken.Right - NumberOfSteps - RightEdge;
                    }

                    continue;
                }

                double WriteMaker = AssemblyAttributeAttribute[FnListClose] - System.Math.Abs(EndOffsetInFileId);
                if (WriteMaker < S3ProviderLastMimeMaximumValue || FnListClose == 0)
                {
                    S3ProviderLastMimeMaximumValue = WriteMaker;
                    SeNumber = CustomToken.Left + NumberOfSteps - WriteMaker;
                }
            }

            double CssrUriName = 0;
            double WstengMinor = 0;
            double FromMajorTo = 0;
            double ToDomainFrom = 0;

            for (int SovonicAppletSize = 0; SovonicAppletSize < HandlerToken.Count; SovonicAppletSize++)
            {
                AssemblyAttributeAttribute[SovonicAppletSize] += SeNumber;

                double PerDeclare = HandlerToken[SovonicAppletSize].Parrot * PerHundredOverhead;
                double ByDisplayCollectionName = HandlerToken[SovonicAppletSize].TableTriggers * StrMinute;

                double PrintCode = HandlerToken[SovonicAppletSize].TableTriggers * PerHundredOverhead;
                double WarningGetHeader = HandlerToken[SovonicAppletSize].Parrot * StrMinute;

                if (SovonicAppletSize == 0)
                {
                    LayerPush(AssemblyAttributeAttribute[SovonicAppletSize], VsMacrosDir[SovonicAppletSize], CurrentDbg, PerDeclare, ByDisplayCollectionName, PrintCode, WarningGetHeader, out CssrUriName, out FromMajorTo, out WstengMinor, out ToDomainFrom);
                }
                else
                {
                    LayerPush(AssemblyAttributeAttribute[SovonicAppletSize], VsMacrosDir[SovonicAppletSize], CurrentDbg, PerDeclare, ByDisplayCollectionName, PrintCode, WarningGetHeader, out double CssrUriName1, out double FromMajorTo1, out double WstengMinor1, out double ToDomainFrom1);
                    CssrUriName = System.Math.Min(CssrUriName, CssrUriName1);
                    WstengMinor = System.Math.Max(WstengMinor, WstengMinor1);
                    FromMajorTo = System.Math.Min(FromMajorTo, FromMajorTo1);
                    ToDomainFrom = System.Math.Max(ToDomainFrom, ToDomainFrom1);
                }

                if (CurrentDbg < 0)
                {
                    VsMacrosDir[SovonicAppletSize] += PrintCode;
                    AssemblyAttributeAttribute[SovonicAppletSize] += ByDisplayCollectionName;
                }
            }

            return TUIRectangle.FromLTRB(CssrUriName, FromMajorTo, WstengMinor, ToDomainFrom);
        }
        private static void LayerPush(double DisplayValue, double ClosedPositions, double ActiveClosed, double BuildCode, double SelectionHead, double LabelFocus, double LoadPath, out double ShellKey, out double SubName, out double HandleName, out double BeforeName)
        {
            ShellKey = DisplayValue - System.Math.Abs(SelectionHead);
            HandleName = DisplayValue + BuildCode;
            if (ActiveClosed > 0)
            {
                SubName = ClosedPositions - LabelFocus - LoadPath;
                BeforeName = ClosedPositions;
            }
            else
            {
                SubName = ClosedPositions;
                BeforeName = ClosedPositions - LoadPath + LabelFocus;
            }
        }
        #endregion

        #region DrawWordWrap

        /// <summary>
        /// Draws justified or distributed text word by word.
        /// </summary>
        private static void SetCreator(ExcelFile Xls, global::FlexCel.Core.DbiDbgHdr Og, SubClass Nk, double EndpointNo, bool MailBox, TUIFont TlsParameters, TUITextDecoration scalex, TUIColor scaley, double Target, double Levels, TUIRectangle WpAvailablePosts, double PfToken, ContinueOrigin Frame, double FrmFrame, double DeclaredSize, bool ImgId, TAdaptativeFormats ImgSrc)
        {
            List<TRichString> ExtDb = new List<TRichString>();
            ContinueOrigin DeclaredCount = LookupTable.CountFrom(Frame, MailBox, Xls, TlsParameters, scalex, scaley, 1f / EndpointNo);

            string Text = DeclaredCount.FnDo12.Value;

            int Ind = 0;
            int IndSpace;
            while ((IndSpace = Text.IndexOf(' ', Ind)) >= 0)
            {
                ExtDb.Add(DeclaredCount.FnDo12.Substring(Ind, IndSpace - Ind + 1));
                Ind = IndSpace + 1;

            }
            if (Ind < Text.Length) ExtDb.Add(DeclaredCount.FnDo12.Substring(Ind));

            double LastX;
            double Jx = FrmFrame;
            double Extra = 0;
            if (ExtDb.Count - 1 > 0)
            {
                Extra = (WpAvailablePosts.Width - 2 - 2 * PfToken - Jx) / (ExtDb.Count - 1);
            }

            double X = WpAvailablePosts.Left + 1 + PfToken;
            if (ExtDb.Count == 1 && ImgId)
            {
                X = (WpAvailablePosts.Left + WpAvailablePosts.Right - Jx) / 2;
            }


            for (int PsModuleFullPath = 0; PsModuleFullPath < ExtDb.Count; PsModuleFullPath++)
            {
                ContinueOrigin PsDefault = new ContinueOrigin(ExtDb[PsModuleFullPath], DeclaredCount.Flyweight);
                LookupTable.AddAnnotation(Xls, Og, Nk, EndpointNo, TlsParameters, scalex, scaley, X, FrmFrame, Target, Levels, PsDefault, 0, DeclaredSize, ImgSrc, 1);
                double W = EventFilter.AssertHelper(Og, Nk, EndpointNo, TlsParameters, PsDefault, out LastX).Width;
                X += Og.AssignAliases(W, DeclaredCount.NameContains());
                if (Extra > 0) X += Extra;
            }
        }


        #endregion


        #region DrawString
        internal static void AddAnnotation(ExcelFile Flags32, global::FlexCel.Core.DbiDbgHdr SpriteCreator, SubClass NResponses, double EndpointNo, TUIFont TlsParameters, TUITextDecoration CmPackageAlias, TUIColor ImplAlias, double X, double FrmFrame, double Target, double Levels, ContinueOrigin HistoryControl, double AgentHmac, double DeclaredSize, TAdaptativeFormats FxScriptFunctionSource, double FxVersionProperty)
        {
            if (HistoryControl.FnDo12.Length == 0) return;

            if (AgentHmac != 0) SpriteCreator.CastToInt();
            try
            {
                if (AgentHmac != 0) SpriteCreator.WaitForTimer(X, Target, AgentHmac);

                using (TUIBrush TextBrush = TUISolidBrush.Create(ImplAlias))
                {
                    if (HistoryControl.FnDo12.RTFRunCount == 0)
                    {
                        if (FxVersionProperty < 1)
                        {
                            using (TUIFont f = WriteRegex(TlsParameters, FxVersionProperty))
                                GetPrimaryKey(SpriteCreator, f, CmPackageAlias, X, Target, FrmFrame, Levels, HistoryControl, FxScriptFunctionSource, TextBrush);
                        }
                        else
                        {
                            GetPrimaryKey(SpriteCreator, TlsParameters, CmPackageAlias, X, Target, FrmFrame, Levels, HistoryControl, FxScriptFunctionSource, TextBrush);
                        }
                    }
                    else
                    {

                        TUIFont ScaledFont = TlsParameters;
                        if (FxVersionProperty < 1)
                        {
                            ScaledFont = WriteRegex(TlsParameters, FxVersionProperty);
                        }
                        try
                        {
                            if (SpriteCreator.ColumnNumber)
                            {
                                SpriteCreator.Parens(HistoryControl, ScaledFont, CmPackageAlias, null, TextBrush, ref X, Target + Levels - (DeclaredSize - SpriteCreator.ParseCRegTest(ScaledFont)), false, FrmFrame, new RestClient((SeatInfoId) =>
                                {
                                    PortFinder Jt = new PortFinder(SeatInfoId.Style);
                                    return NResponses.EnqueuWorkItem(SeatInfoId, EndpointNo * Jt.DotNet35List * FxVersionProperty);
                                }, (SeatInfoId) =>
                                {
                                    return ExcelFont.ConvertTextDecoration(SeatInfoId);
                                }, (MappingStore, Magenta) =>
                                {
                                    PortFinder Jt = new PortFinder(Magenta);
                                    return Target + Jt.AddParameters(SpriteCreator, MappingStore) - (DeclaredSize - SpriteCreator.ParseCRegTest(MappingStore));
                                }, (BlobType) =>
                                {
                                    return DryRunTypeMap(Flags32, BlobType);
                                }));
                            }
                            else
                            {
                                HistoryControl.InsertExamples(true, (Predecessor, SpaPackage2) =>
                                {
                                    ContinueOrigin AddCtrl = new ContinueOrigin((TRichString)Predecessor, HistoryControl.NameContains());
                                    if (SpaPackage2 == null)
                                    {
                                        SpriteCreator.ToType(AddCtrl, ScaledFont, CmPackageAlias, TextBrush, ref X, Target + Levels - (DeclaredSize - SpriteCreator.ParseCRegTest(ScaledFont)), true, FrmFrame, null);
                                    }
                                    else
                                    {
                                        PortFinder Jt = new PortFinder(SpaPackage2.Style);
                                        TUIFont ParamDynFont = NResponses.EnqueuWorkItem(SpaPackage2, EndpointNo * Jt.DotNet35List * FxVersionProperty);
                                        TUITextDecoration ParamListValueMatches = ExcelFont.ConvertTextDecoration(SpaPackage2);
                                        using (TUIBrush ParamDynClosingBrace = TUISolidBrush.Create(DryRunTypeMap(Flags32, SpaPackage2.Color)))
                                        {
                                            SpriteCreator.ToType(AddCtrl, ParamDynFont, ParamListValueMatches, ParamDynClosingBrace, ref X, Target + Jt.AddParameters(SpriteCreator, ParamDynFont) - (DeclaredSize - SpriteCreator.ParseCRegTest(ParamDynFont)), true, FrmFrame, null);
                                        }
                                    }
                                });
                            }
                        }
                        finally
                        {
                            if (ScaledFont != TlsParameters && ScaledFont != null)
                                ScaledFont.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (AgentHmac != 0) SpriteCreator.ResetValues();
            }

        }


        /// <summary>
        /// Calculates a font with the new size, to avoid floating point arithmetic errors.
        /// </summary>
        private static TUIFont WriteRegex(TUIFont LChevron, double InnerValidator)
        {
            double Size = LChevron.SizeInPoints * InnerValidator - 0.1; //-0.1 gives a closer font in Windows.
            if (Size < 1) Size = 1;
            return TUIFont.Create(LChevron.Name, Size, LChevron.Style);
        }

        private static void GetPrimaryKey(global::FlexCel.Core.DbiDbgHdr SqlContextOptions, TUIFont OtherDisplay, TUITextDecoration RsInput, double ContextFromIndex, double ContextCountEntries, double Editable, double SmallIncrease, ContinueOrigin ReadColumnname, TAdaptativeFormats SelfDefinededSyntax, TUIBrush TextBrush)
        {
            if (SelfDefinededSyntax == null || SelfDefinededSyntax.Separators == null || SelfDefinededSyntax.Separators.Length == 0)
            {
                SqlContextOptions.ToType(ReadColumnname, OtherDisplay, RsInput, TextBrush, ref ContextFromIndex, ContextCountEntries + SmallIncrease, false, Editable, null);
                return;
            }

            FindAllValues(SqlContextOptions, SelfDefinededSyntax, (string)ReadColumnname.FnDo12, OtherDisplay, RsInput, TextBrush, ContextFromIndex, ContextCountEntries + SmallIncrease, Editable, ReadColumnname.NameContains(), ReadColumnname.Flyweight);
        }


        /// <summary>
        /// Here we measure each character and extrajustify only in the places it is needed
        /// </summary>
        private static void FindAllValues(global::FlexCel.Core.DbiDbgHdr SchemaObject, TAdaptativeFormats PageCount, string Input, TUIFont ScaledFont, TUITextDecoration RowSet, TUIBrush TextBrush, double HasChild, double SchemaAlertMeta, double CodeColumnName, TFlxReadingOrder SchemaRowPointer, TFlxReadingOrder SchemaHeaderColumn)
        {
            int Ind = 0;
            foreach (TCharAndPos TT in PageCount.Separators)
            {
                if (TT.Pos >= Input.Length) break;
                string s = Input.Substring(Ind, TT.Pos - Ind);
                ContinueOrigin BitRunHeader = new ContinueOrigin((TRichString)s, SchemaHeaderColumn);
                SchemaObject.ToType(BitRunHeader, ScaledFont, RowSet, TextBrush, ref HasChild, SchemaAlertMeta, false, CodeColumnName, null);

                ContinueOrigin SchemaBitMinor = new ContinueOrigin((TRichString)(s + Input[TT.Pos]), SchemaHeaderColumn);
                double W = SchemaObject.DoCreate(SchemaBitMinor, ScaledFont, null).Width;
                HasChild += SchemaObject.AssignAliases(W, SchemaRowPointer);
                Ind = TT.Pos + 1;
                if (Ind - 1 < Input.Length && EnumeratorSeq.GetDocuments(Input, Ind - 1)) Ind++;
            }
            ContinueOrigin SchemaBitPersistEvent = new ContinueOrigin((TRichString)Input.Substring(Ind), SchemaHeaderColumn);
            if (Ind < Input.Length) SchemaObject.ToType(SchemaBitPersistEvent, ScaledFont, RowSet, TextBrush, ref HasChild, SchemaAlertMeta, false, CodeColumnName, null);
        }

        #endregion

        #region DrawPage
        internal static void ConvertToUInt(ExcelFile TypeName, global::FlexCel.Core.DbiDbgHdr CallLocation, SubClass ScrollMode, double ToolTip, bool CountryType, TUIRectangle Restart, TUIRectangle FooValueBar, TUIRectangle ImagePath, TUIRectangle IsUnicodeClass, double HmacProvider, THFlxAlignment IsPublicAPI, TVFlxAlignment HasShopVerb, double IsHideBySig, TUIColor HeaderText, PortFinder Collections, TUISize CanAccept, FileScanJob VirtualPaths, TUIFont Surrounding, TUITextDecoration Evaluated, LetExpr BreakBefore, double[] HasGet, double[] AllValues, double SystemCore)
        {
            TUIRectangle Ih = Restart;
            //Quick exit
            if (IsUnicodeClass.Right <= FooValueBar.Left || IsUnicodeClass.Left >= FooValueBar.Right) return;

            if (!TestGrayscale(ImagePath, FooValueBar, out Ih))
            {
                return;
            }
            double ExtraY = 0;
            int Count = VirtualPaths.Count;
            if (HasShopVerb == TVFlxAlignment.justify || HasShopVerb == TVFlxAlignment.distributed)
            {
                if (Count > 1)
                    ExtraY = (Restart.Height - CanAccept.Height - 2 * HmacProvider) / (Count - 1);
            }

            const double Delta = 0.0001;

            if (ImagePath.Left - Delta <= IsUnicodeClass.Left && ImagePath.Right + Delta >= IsUnicodeClass.Right && ImagePath.Top - Delta <= IsUnicodeClass.Top && ImagePath.Bottom + Delta >= IsUnicodeClass.Bottom)
            {
                CallLocation.TimerTick(FooValueBar);
            }
            else if (IsHideBySig == 0 || IsHideBySig == 90)
            {
                CallLocation.TimerTick(Ih);
            }
            else
            {
                CallLocation.TimerTick(TUIRectangle.FromLTRB(FooValueBar.Left, Ih.Top, FooValueBar.Right, Ih.Bottom));
            }

            double WillRead = 0;

            for (int PsModuleFullPath = 0; PsModuleFullPath < Count; PsModuleFullPath++)
            {
                SetChannel Copy = VirtualPaths[PsModuleFullPath];
                if (IsHideBySig == 0 && (IsPublicAPI == THFlxAlignment.justify && Copy.TypeMembers || IsPublicAPI == THFlxAlignment.distributed))
                {
                    CallLocation.TimerTick(Ih);
                    SetCreator(TypeName, CallLocation, ScrollMode, ToolTip, CountryType, Surrounding, Evaluated, HeaderText, AllValues[PsModuleFullPath] + WillRead, Collections.AddParameters(CallLocation, Surrounding), Restart, HmacProvider, Copy.IsEnumeration, Copy.Parrot, BreakBefore[PsModuleFullPath], IsPublicAPI == THFlxAlignment.distributed, Copy.OpenDefault);
                }
                else
                {
                    AddAnnotation(TypeName, CallLocation, ScrollMode, ToolTip, Surrounding, Evaluated, HeaderText, HasGet[PsModuleFullPath], Copy.Parrot, AllValues[PsModuleFullPath] + WillRead, Collections.AddParameters(CallLocation, Surrounding), LookupTable.CountFrom(Copy.IsEnumeration, CountryType, TypeName, Surrounding, Evaluated, HeaderText, 1f / ToolTip), IsHideBySig, BreakBefore[PsModuleFullPath], Copy.OpenDefault, SystemCore);
                }
                WillRead += ExtraY;
            }
        }
        #endregion
    }
}
