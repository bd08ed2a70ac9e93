/*
 * Holds helper types for cell formulas. SourceBar parses formula text into its Flattener field,
 * writes it back out as an "f" element, copies itself into another ServiceFactory, and rewrites
 * the formula when ranges change. Each range method does nothing unless Flattener.ListDatabases is
 * above zero. SourceBar also keeps a BoolLiteral in Spinner so that later calls can reuse or reset
 * it. FindReferences grows and trims a list of CompileSass entries by index, and CodeWScope and
 * IndexedNode build adjusted copies of their contents.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Data;
using FlexCel.Render;
using System.Drawing.Drawing2D;
namespace FlexCel.XlsAdapter
{
    internal class Purchase : ThisIsNoJoke
    {
        #region .ctor
        internal Purchase(int TestStream, byte[] FileSuffix, Input1Checker PrivateRead):base(TestStream, FileSuffix, PrivateRead)
        {
        }
        #endregion
    }
    #region Helper Classes
    internal class FindReferences: CastEnumerable    {
        /// <summary>
        /// Ignores the index and returns a new FoldingSection each time, so every slot added by
        /// DwordDivMod starts as a fresh FoldingSection.
        /// </summary>
        protected override CompileSass GetValue(int AnimalProperty)
        {
            return new FoldingSection();
        }
        /// <summary>
        /// Fills slots from HashBitLength up to ExpectedUser inclusive, then installs EmptyMember
        /// at ExpectedUser. For example, HashBitLength 3 and ExpectedUser 5 add three entries, for
        /// i = 3, 4 and 5. If HashBitLength is already above ExpectedUser, nothing is added and
        /// only the install runs.
        /// </summary>
        internal void DwordDivMod(LongOps EmptyMember, int ExpectedUser)
        {
            for (int i = this.HashBitLength; i <= ExpectedUser; i++)
                this.InnerBinder.Add(this.GetValue(this.TransformLock(i)));

            this.InnerBinder[ExpectedUser].InstallPackage(EmptyMember);
        }
        #region Optimized recalc
        internal void OnItemAdded(int IsolationLevel)
        {
            // Walks the entries from the highest index down to 0.
            for (int i = HashBitLength - 1; i >= 0; i--)
            {
                CompileSass sl = this[i];

                Int32 min;
                // An out parameter is always assigned, so min is set even when GetRegions returns
                // false, and the inner loop below still runs from min.
                if (sl.GetRegions(IsolationLevel, out min))
                {
                    sl.SetElement(min);
                }

                // Goes backward from the last index down to min, so lower indexes are handled
                // after the higher ones.
                for (int j = sl.Count - 1; j >= min; j--)
                {
                    sl.ObjectConstant(j);
                }
            }
        }
        #endregion
    }

    internal class CodeWScope
    {
        internal RangeSlider HostFactories;
        internal PencilTool GridFileInfo;

        public CodeWScope()
        {
            GridFileInfo = new PencilTool();
        }
        #region Optimized Recalc
        /// <summary>
        /// Returns a new instance and leaves this one unchanged. The parent lookup result is cast
        /// to RangeSlider, so null passes through but any other type throws.
        /// </summary>
        internal CodeWScope EvalException(TDrawingGroupCache ClosingBracket)
        {
            CodeWScope res = new CodeWScope();
            res.HostFactories = (RangeSlider)MvxReference.TryFindParent(this.HostFactories, ClosingBracket);
            res.GridFileInfo.IsInside(GridFileInfo, ClosingBracket);
            return res;
        }

        internal void TypedInvoke(DailyCalendar IsSharedKey, HttpHeader Param2)
        {
            // With no HostFactories, GridFileInfo is skipped as well, even though it is never null
            // after construction.
            if (HostFactories != null)
            {
                HostFactories.BuildAttribute(IsSharedKey, Param2, 0);
                GridFileInfo.TestSkip(IsSharedKey, Param2, 0);
            }
        }

        internal long Substitute7()
        {
            // Returns 0 when HostFactories is null. Otherwise it returns the sum of the two parts.
            if (HostFactories == null) return 0;
            return HostFactories.WriteAsJson() + GridFileInfo.FormatterType;
        }
        #endregion
    }

    internal class IndexedNode: List<OrderConfirmed>
    {
        /// <summary>
        /// Returns a new list of the same length and order, with each element mapped through
        /// DoRotate. This list itself is not changed.
        /// </summary>
        internal IndexedNode FormatInteger(SharpenEffect IsAlive, VersionCommand DownloadedPath, TDrawingGroupCache BeginCount)
        {
            IndexedNode Result = new IndexedNode();
            for (int i = 0; i < Count; i++)
                Result.Add(this[i].DoRotate(IsAlive, DownloadedPath, BeginCount));
            return Result;
        }
    }
    #endregion
    internal class SourceBar: CV_SourceFile
    {
        public FlexCel.Core.LoggingLevel Flattener;
        BoolLiteral Spinner;

        public override void OnCommit(PinvokeMap InlineCssFiles, ServiceFactory ErrorStream)
        {
            string svalue = InlineCssFiles.ProviderTest();
            // Strict formula errors apply only outside recovery mode and when the
            // ErrorOnXlsxInvalidFormula flag is set in ErrorActions.
            bool favfix = !ErrorStream.RidOfField.RecoveryMode && (ErrorStream.RidOfField.ErrorActions & TExcelFileErrorActions.ErrorOnXlsxInvalidFormula) != 0;
            // The start-formula token is placed before the read text, so the parser receives a
            // full formula string rather than a bare expression.
            ClipType perr = new ClipType(ErrorStream.RidOfField, ErrorStream.RpElement, true, TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + svalue, favfix, false);
            perr.PlaceOnNewLine(ErrorStream.TestChunk);
            perr.CreateIsFalse();
            Flattener = perr.EnsureIndexes();
        }

        public override void NoSemiColon1(PullOperation ItemId, HoistedField AcceptChanges)
        {
            // Converts Flattener back to text. When this returns null, the "f" element is written
            // with no content.
            string rangeString = AttrManyRegSym.AddWarningOnly(Flattener, 0, 0, AcceptChanges.RecurSym, AcceptChanges.RecurSym.TypeExpression, FlxConsts.Max_FormulaStringConstant, true, InfoModule.PagesUsed);
            ItemId.Dequeue("f", "c", false, ItemId.Nodes.GreenLevels);
            if (rangeString != null) ItemId.CalcMD5(rangeString);
            ItemId.ReOpenDb();
        }
        #region Optimizing code
        /// <summary>
        /// Spinner is not copied, so the new SourceBar starts with no cached BoolLiteral. It is
        /// added to ConceptId.CmdLineList before being returned.
        /// </summary>
        internal override CV_SourceFile SetStatus(ServiceFactory ConceptId, TDrawingGroupCache CustomerName)
        {
            SourceBar Result = new SourceBar();
            Result.Flattener = Flattener.GenCode();
            ConceptId.CmdLineList.Add(Result);
            return Result;
        }
        #endregion
        #region SetChartRange
        private void GetVariable(FlexCel.Core.TXlsCellRange IsPreserveSig, int IsParameter, int RemovedItems, int AddComments, int IsReadyForSend, TDrawingGroupCache NumPages)
        {
            try
            {
                // Fast path: an existing Spinner can handle the change by itself only when both
                // AddComments and IsReadyForSend are zero and WriteUtf8Bytes returns true.
                if (Spinner != null && AddComments == 0 && IsReadyForSend == 0 && Spinner.WriteUtf8Bytes(IsPreserveSig, NumPages, IsParameter, RemovedItems))
                {
                    return;
                }

                // Otherwise the cache is created or reset before Subscribe rewrites the formula
                // with it.
                if (Spinner == null) Spinner = new BoolLiteral();
                else Spinner.GetRawResponse();
                UIRequestTools.Subscribe(Flattener, IsPreserveSig, -1, -1, IsParameter, RemovedItems, AddComments,
                    IsReadyForSend, NumPages, false, Spinner);
            }
            catch (ETokenException ex)
            {
                // Token errors from the rewrite are reported through BatchImpl as
                // ErrBadChartFormula.
                WebApiConfig.BatchImpl(XlsErr.ErrBadChartFormula, ex.Token);
            }
        }

        private void IsLocalUrl(FlexCel.Core.TXlsCellRange Contact, int ExitKind, int ImageSize, TDrawingGroupCache MinimumValue)
        {
            try
            {
                // Unlike GetVariable, there is no fast path here, so the cache is created or reset
                // on every call.
                if (Spinner == null) Spinner = new BoolLiteral();
                else Spinner.GetRawResponse();
                UIRequestTools.TestInt32RefId(Flattener, Contact, -1, -1, ExitKind, ImageSize, MinimumValue, Spinner);
            }
            catch (ETokenException ex)
            {
                WebApiConfig.BatchImpl(XlsErr.ErrBadChartFormula, ex.Token);
            }
        }

        internal void ToCommand(FlexCel.Core.TXlsCellRange LastExpr, int OwnerEmail, int ByteValue, TDrawingGroupCache Object1)
        {
            if (Flattener.ListDatabases > 0) GetVariable(LastExpr, OwnerEmail, ByteValue, 0, 0, Object1);
        }

        internal void AsSerialized(FlexCel.Core.TXlsCellRange TestClient, int FontHeight, int Lowercase, TDrawingGroupCache ResultUrl)
        {
            if (Flattener.ListDatabases > 0) IsLocalUrl(TestClient, FontHeight, Lowercase, ResultUrl);
        }
        #endregion
        #region SetChartRange String
        internal void GetCaretLine(string ViewType, string ChildPopup)
        {
            if (Flattener.ListDatabases > 0) Flattener.ProcessFile(ViewType, ChildPopup);
        }
        #endregion

        #region SetRangeNoSeries
        internal void DeleteAsync(TDrawingGroupCache TargetFolder)
        {
            if (Flattener.ListDatabases == 0) return;
            try
            {
                UIRequestTools.VerifyAccess(Flattener, TargetFolder);
            }
            catch (ETokenException ex)
            {
                WebApiConfig.BatchImpl(XlsErr.ErrBadChartFormula, ex.Token);
            }
        }
        #endregion

        internal void ProjectionsGet()
        {
            if (Spinner != null)
            {
                // Drops the cache once either ReadObject or Expired holds a value other than -1.
                if (Spinner.ReadObject != -1 || Spinner.Expired != -1) Spinner = null;
            }
        }

        internal void AddMessageImpl(int NavigateToData, int ServicePoint, TDrawingGroupCache IgnoredIfNull)
        {
            if (Flattener.ListDatabases <= 0) return;
            // Passes the range (0, 0, -1, -1) with zero for both index arguments. The fast path in
            // GetVariable is taken only if NavigateToData and ServicePoint are both zero.
            GetVariable(new TXlsCellRange(0, 0, -1, -1), 0, 0, NavigateToData, ServicePoint, IgnoredIfNull);
        }

        internal bool GetTextRun()
        {
            try
            {
                return UIRequestTools.GetPrevious(Flattener, false);
            }
            catch (ETokenException ex)
            {
                // If BatchImpl returns, execution falls through and the method reports false.
                WebApiConfig.BatchImpl(XlsErr.ErrBadChartFormula, ex.Token);
            }
            return false;
        }
    }
}
