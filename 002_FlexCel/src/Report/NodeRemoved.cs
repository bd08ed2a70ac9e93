/*
 * Shared base for the row and column size tags. The constructor reads up to five arguments: a mode
 * or fixed size, two autofit values, and a minimum and maximum. It keeps each one as a constant
 * field or, when it is neither a number nor a keyword, as a parsed expression in Header.
 * Subclasses call AddOnce to get the mode, then RouteAsync, or GetCookies, GetPredicate and
 * SetFocus. Each of these evaluates its Header entry when there is one and otherwise returns the
 * constant.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal abstract class NodeRemoved: MarshalInfo
    {
        /// <summary>
        /// Fixed size returned by RouteAsync; set only when the first argument is itself a number,
        /// otherwise 0.
        /// </summary>
        private readonly double TestEndMarker;
        /// <summary>
        /// Second argument as a fraction: a constant 120 is stored as 1.2; 0 when the argument is
        /// empty or an expression.
        /// </summary>
        private readonly double GroupFocus;
        /// <summary>
        /// Third argument as an int; 0 when it is empty or an expression.
        /// </summary>
        private readonly int Labels;
        /// <summary>
        /// Constant minimum and maximum filled by XmlOnly; 0 when not given, -1 for the keywords
        /// handled in FromObject.
        /// </summary>
        private readonly double StreamName;
        private readonly double MainAssembly;
        /// <summary>
        /// Mode from the first argument; AddOnce returns it whenever Header[0] is null.
        /// </summary>
        private readonly TintFunction EventRow;
        /// <summary>
        /// Merged-cell bounds that subclasses read on the first autofit evaluation and reuse
        /// afterwards.
        /// </summary>
        protected TXlsCellRange LastFlush;

        /// <summary>
        /// Expressions for the five arguments, by position; a slot stays null when its argument was
        /// taken as a constant.
        /// </summary>
        private readonly TOneCellValue[] Header = new TOneCellValue[5];
        internal NodeRemoved(string JoinVariable, TOneCellValue MaxLines, TValueType GameObject, TRichString[] SpacePaths, ExcelFile ParentTreeView, FileActions BackContent, ConstantCast IsAddOn, FlexCelReport LowerBound)
            :base(JoinVariable, GameObject, -1)
        {
            // The mode decides how much else is read. Autofit reads all five arguments, so
            // SpacePaths must hold at least five entries. TestModelXml reads more only when the
            // first argument is not a number, and show and hide read nothing else.
            string width = JsonException.IdentityTest1(SpacePaths[0]).Trim();
            EventRow = MakeUsingScope(width);

            switch (EventRow)
            {
                case TintFunction.Spinner:
                    string aMinWidth = JsonException.IdentityTest1(SpacePaths[1]).Trim();
                    if (aMinWidth != null && aMinWidth.Length > 0)
                    {
                        double dvalue; //aMinWidth can be a formula, so we need to take that into account.
                        if (UrlNewTarget.SimplifyMacros(aMinWidth, CultureInfo.InvariantCulture, out dvalue))
                        {
                            GroupFocus = dvalue / 100.0;
                        }
                        else
                        {
                            GroupFocus = 0;
                            int RPos = -1;
                            // RPos starts at -1 and is passed by ref to BalanceLeftDel; Schedule
                            // turns the result into the expression that GetPredicate evaluates
                            // later.
                            Header[1] = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(ParentTreeView, aMinWidth, ref RPos), ParentTreeView, BackContent, RPos, IsAddOn, LowerBound);
                        }
                    }
                    else GroupFocus = 0;

                    string MaxA = JsonException.IdentityTest1(SpacePaths[2]).Trim();
                    if (MaxA != null && MaxA.Length > 0)
                    {
                        double dvalue; //MaxA can be a formula, so we need to take that into account.
                        if (UrlNewTarget.SimplifyMacros(MaxA, CultureInfo.InvariantCulture, out dvalue))
                        {

                            // Convert.ToInt32 rounds to the nearest integer with ties to even, so
                            // 2.5 gives 2 and 3.5 gives 4.
                            Labels = Convert.ToInt32(dvalue);
                        }
                        else
                        {
                            int RPos = -1;
                            Labels = 0;
                            Header[2] = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(ParentTreeView, MaxA, ref RPos), ParentTreeView, BackContent, RPos, IsAddOn, LowerBound);
                        }
                    }
                    else Labels = 0;

                    // The fourth and fifth arguments become the constant limits, or Header[3] and
                    // Header[4].
                    XmlOnly(SpacePaths, out StreamName, out MainAssembly, Header, ParentTreeView, BackContent, IsAddOn, LowerBound);
                    break;

                case TintFunction.TestModelXml:
                    double Result;
                    if (UrlNewTarget.SimplifyMacros(width, CultureInfo.InvariantCulture, out Result))
                    {
                        TestEndMarker = Result;
                    }
                    else
                    {
                        if (SpacePaths[0] == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
                        // Every non-null argument becomes an expression, the first one included,
                        // so AddOnce and RouteAsync evaluate it at each call to decide both the
                        // mode and the size.
                        for (int i = 0; i < Header.Length; i++)
                        {
                            int RPos = -1;
                            if (SpacePaths[i] != null)
                                Header[i] = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(ParentTreeView, SpacePaths[i].ToString().Trim(), ref RPos), ParentTreeView, BackContent, RPos, IsAddOn, LowerBound);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Slot i is 0 for the minimum and 1 for the maximum, and it reads argument 3 + i. A
        /// keyword or number goes through FromObject into the outputs, which start at 0. Anything
        /// else is parsed from the untrimmed rich text into Header[3 + i].
        /// </summary>
        private static void XmlOnly(TRichString[] XapFile, out double Collation, out double ContextInfo, TOneCellValue[] ExternalHttpIp, ExcelFile HasOverloads, FileActions CurrentObject, ConstantCast WrappedTarget, FlexCelReport CanToggle)
        {
            Collation = 0;
            ContextInfo = 0;
            for (int i = 0; i < 2; i++)
            {
                double dFlags;
                MyRequestModel Max;
                if (!TestNoLock(JsonException.IdentityTest1(XapFile[3 + i]).Trim(), out dFlags, out Max))
                {
                    int RPos = -1;
                    ExternalHttpIp[i + 3] = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(HasOverloads, XapFile[3 + i], ref RPos), HasOverloads, CurrentObject, RPos, WrappedTarget, CanToggle);
                }
                else FromObject(ref Collation, ref ContextInfo, i, dFlags, Max);
            }
        }
        /// <summary>
        /// Returns false only for non-empty text that is neither a keyword nor a number. Empty text
        /// returns true with Contrast 0 and PostButton, which FromObject then ignores because the
        /// value is 0.
        /// </summary>
        private static bool TestNoLock(string NotMapped2, out double Contrast, out MyRequestModel DefaultOffset)
        {
            Contrast = 0;
            DefaultOffset = MyRequestModel.PostButton;
            if (string.Equals(NotMapped2, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) DefaultOffset = MyRequestModel.ResolveCache;
            else if (string.Equals(NotMapped2, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) DefaultOffset = MyRequestModel.MetricsName;
            else if (NotMapped2 != null && NotMapped2.Length > 0)
            {
                double dyvalue;
                if ( UrlNewTarget.SimplifyMacros(NotMapped2, CultureInfo.InvariantCulture, out dyvalue)) Contrast = dyvalue;
                else return false;
            }
            return true;

        }

        /// <summary>
        /// Header[0] is evaluated into a fresh CaseStatement and its ToolbarTop text is mapped to a
        /// mode. A number or any other non-keyword gives TestModelXml, which sends the subclasses
        /// to RouteAsync.
        /// </summary>
        protected TintFunction AddOnce(int TextSnapshot, int MaxDisplaySize, int RouteIterator, int IsBoundary)
        {
            if (Header[0] != null)
            {
                CaseStatement BindingOptions = new CaseStatement();
                Header[0].LoadModules(TextSnapshot, MaxDisplaySize, RouteIterator, IsBoundary, BindingOptions);
                return MakeUsingScope(JsonException.IdentityTest1(BindingOptions.ToolbarTop));
            }
            return EventRow;
        }

        /// <summary>
        /// Keyword match that ignores case; null, numbers and any other text map to TestModelXml.
        /// </summary>
        private static TintFunction MakeUsingScope(string AddAnnotations)
        {
            if (string.Equals(AddAnnotations, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return TintFunction.ColEnd;
            else if (string.Equals(AddAnnotations, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return TintFunction.FnDo11;
            else if (string.Equals(AddAnnotations, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase)) return TintFunction.Spinner;
            else return TintFunction.TestModelXml;
        }


        /// <summary>
        /// Starts from the constant limits and overrides slot i only when Header[3 + i] exists. A
        /// null value sets that slot to 0, and a keyword or number goes through FromObject. Any
        /// other text is an ErrInvalidRowColParameters4 error. Example: a constant minimum of 10
        /// and Header[4] evaluating to "40" give 10 and 40.
        /// </summary>
        protected void GetCookies(int TokenStoreData, int VirtualPaths, int IsFreeOfCharge, int AggregateType, out double OpenMethods, out double AutoReload)
        {
            OpenMethods = StreamName;
            AutoReload = MainAssembly;
            for (int i = 0; i < 2; i++)
            {
                if (Header[i + 3] != null)
                {
                    CaseStatement ConfigValues = new CaseStatement();
                    Header[i + 3].LoadModules(TokenStoreData, VirtualPaths, IsFreeOfCharge, AggregateType, ConfigValues);

                    if (ConfigValues.ToolbarTop == null) AsJson(0, i, ref OpenMethods, ref AutoReload);
                    else
                    {
                        double dFlags;
                        MyRequestModel Max;

                        if (!TestNoLock(ConfigValues.ToolbarTop.ToString().Trim(), out dFlags, out Max)) FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, ConfigValues.ToolbarTop, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
                        FromObject(ref OpenMethods, ref AutoReload, i, dFlags, Max);
                    }
                }
            }

        }

        /// <summary>
        /// The keyword, not the slot, picks the target: ReportTag.StrDontShrink sets the first
        /// value to -1 and StrDontGrow the second, even when found in the other slot. A nonzero
        /// number goes to the slot's own value, and 0 leaves it unchanged.
        /// </summary>
        private static void FromObject(ref double PrimitiveValue, ref double Northing, int SomeDate, double Usings, MyRequestModel MaxLocal)
        {
            switch (MaxLocal)
            {
                case MyRequestModel.ResolveCache:
                    PrimitiveValue = -1;
                    break;

                case MyRequestModel.MetricsName:
                    Northing = -1;
                    break;

                default:
                    if (Usings != 0) AsJson(Usings, SomeDate, ref PrimitiveValue, ref Northing);
                    break;
            }
        }

        /// <summary>
        /// Slot 0 writes the first reference and slot 1 the second; any other index goes to
        /// ThrowException as ErrInternal.
        /// </summary>
        private static void AsJson(double StaticName, int DotLocation, ref double OmitRootObject, ref double IsAggregate)
        {
            switch (DotLocation)
            {
                case 0:
                    OmitRootObject = StaticName;
                    break;

                case 1:
                    IsAggregate = StaticName;
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }
        /// <summary>
        /// With Header[0], its value must parse as a number, and a null value gives 0; without it,
        /// the constant TestEndMarker is returned.
        /// </summary>
        protected double RouteAsync(int Compiler, int ElseBlock, int Normalize, int TokenValue)
        {
            if (Header[0] != null)
            {
                CaseStatement TransientData = new CaseStatement();
                Header[0].LoadModules(Compiler, ElseBlock, Normalize, TokenValue, TransientData);
                if (TransientData.ToolbarTop == null) return 0;
                double dresult;
                if (UrlNewTarget.SimplifyMacros(TransientData.ToolbarTop.ToString(), System.Globalization.CultureInfo.InvariantCulture, out dresult)) return dresult;
                FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, TransientData.ToolbarTop.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
            }
            return TestEndMarker;
        }

        /// <summary>
        /// Same scale as the constant: an evaluated "80" gives 0.8. Null or blank values give 0,
        /// and non-numeric text is an ErrInvalidRowColParameters2 error.
        /// </summary>
        protected double GetPredicate(int AuthorizeLabel, int Descrption, int Comments, int NumericValue)
        {
            if (Header[1] != null)
            {
                CaseStatement HookRequerySize = new CaseStatement();
                Header[1].LoadModules(AuthorizeLabel, Descrption, Comments, NumericValue, HookRequerySize);
                if (HookRequerySize.ToolbarTop == null) return 0;
                string Content = HookRequerySize.ToolbarTop.ToString().Trim();
                if (Content != null && Content.Length > 0)
                {
                    double dresult;
                    if (UrlNewTarget.SimplifyMacros(Content, System.Globalization.CultureInfo.InvariantCulture, out dresult)) return dresult / 100.0;
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, Content);
                }
                else return 0;
            }
            return GroupFocus;
        }

        /// <summary>
        /// Evaluated text goes through Convert.ToInt32 like the constant; null or blank gives 0,
        /// and non-numeric text is an ErrInvalidRowColParameters3 error.
        /// </summary>
        protected int SetFocus(int FailureReason, int CounterHelp, int Counter1, int IsListCreated)
        {
            if (Header[2] != null)
            {
                CaseStatement DebugMsg = new CaseStatement();
                Header[2].LoadModules(FailureReason, CounterHelp, Counter1, IsListCreated, DebugMsg);
                if (DebugMsg.ToolbarTop == null) return 0;
                string Content = DebugMsg.ToolbarTop.ToString().Trim();
                if (Content != null && Content.Length > 0)
                {
                    double dresult;
                    if (UrlNewTarget.SimplifyMacros(Content, System.Globalization.CultureInfo.InvariantCulture, out dresult)) return Convert.ToInt32(dresult);
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, Content);
                }
                else return 0;
            }
            return Labels;
        }

        /// <summary>
        /// After the base, each non-null Header expression is disposed, but only when disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (var item in Header)
                {
                    if (item != null) item.Dispose();
                }
            }
        }
    }
}
