using System;
using FlexCel.Core;
using System.Globalization;
using System.Collections.Generic;
#if (COMPACTFRAMEWORK)
using FlexCel.XlsAdapter;
#else
#endif

namespace FlexCel.Report
{
    internal class MedianEffect: ResolveOptions
    {
        private readonly int LineText;
        private readonly int AmbiguousMatch;
        private readonly TCellAddress[] Schema;
        private readonly string FCompGenx;
        private readonly bool CallvirtSetter;
        private readonly bool WriteOnly;

        private readonly TOneCellValue[] ModelChildren;


        internal MedianEffect(ExcelFile SecondaryMail, CInt32Id CanAccept, Sprite OnDeserialized,
        FlexCelReport UseHttpPath, TOneCellValue RootUrl, string IsUnix, List<TRichString> ListStore) :
            base(IsUnix, TValueType.Ref, -1)
        {
            if (ListStore.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, IsUnix);
            if (ListStore.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, IsUnix);


            LineText = 0;
            AmbiguousMatch = 0;
            Schema = null;
            FCompGenx = string.Empty;
            if (GetInterface(ListStore))
            {
                ModelChildren = SetItemSource(SecondaryMail, CanAccept, OnDeserialized, UseHttpPath, ListStore);
                return;
            }

            if (ListStore.Count == 1 || ListStore.Count == 3)
            {
                FCompGenx = Native32.LastSearch2(ListStore[0]);
                Schema = new TCellAddress[SecondaryMail.SheetCount + 1];
                bool ok = false;
                for (int i = 1; i <= SecondaryMail.NamedRangeCount; i++)
                {
                    TXlsNamedRange nr = SecondaryMail.GetNamedRange(i);
                    if (string.Equals(FCompGenx, nr.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        Schema[nr.NameSheetIndex] = new TCellAddress(SecondaryMail.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
                        ok = true;
                    }
                }
                if (!ok) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, FCompGenx);
                
                if (ListStore.Count == 3)
                {
                    string rel1 = Native32.LastSearch2(ListStore[1]);
                    CallvirtSetter = IsInReplace2(rel1);
                    string rel2 = Native32.LastSearch2(ListStore[2]);
                    WriteOnly = IsInReplace2(rel2);
                }
                return;
            }

            if (ListStore.Count == 2)
            {
                double row;
                if (!SearchMode.RestartProcess(Native32.LastSearch2(ListStore[0]).Trim(), CultureInfo.InvariantCulture, out row))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, Native32.LastSearch2(ListStore[0]));
                LineText = (int)Math.Floor(row);

                double col;
                if (!SearchMode.RestartProcess(Native32.LastSearch2(ListStore[1]).Trim(), CultureInfo.InvariantCulture, out col))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, Native32.LastSearch2(ListStore[1]));
                AmbiguousMatch = (int)Math.Floor(col);

                return;
            }
        }

        private TOneCellValue[] SetItemSource(ExcelFile CopyState, CInt32Id HasWarnings, Sprite IsBound,
            FlexCelReport GameObject, List<TRichString> TrimTo)
        {
            TOneCellValue[] Result = new TOneCellValue[TrimTo.Count];
            for (int i = 0; i < TrimTo.Count; i++)
            {
                int dummy = -1;
                Result[i] = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(CopyState, TrimTo[i], ref dummy),
                    CopyState, HasWarnings, dummy, IsBound, GameObject);
            }
            return Result;                
        }

        private static bool GetInterface(List<TRichString> Language)
        {
            for (int i = 0; i < Language.Count; i++)
            {				
                if (Language[i].Value.Contains(ReportTag.StrOpen))
                    return true;
            }
            return false;
        }



        protected override void DumpOptions(int LogPath, int ReadSymbols, int ChildNodes, int Deselect, ExecutionState MapReduce)
        {
            MapReduce.ConstantsID = AzureAccess;

            if (ModelChildren != null)
            {
                DoEvents(LogPath, ReadSymbols,  ChildNodes, Deselect, MapReduce);
                return;
            }

            TCellAddress result;
            if (Schema == null)
            {
                result = new TCellAddress(LogPath + ChildNodes + LineText + 1, ReadSymbols + Deselect + AmbiguousMatch + 1);
            }
            else
            {
                TCellAddress A = Schema[MapReduce.EndTimeOfDay.ActiveSheet];
                if (A == null) A = Schema[0];
                if (A == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, FCompGenx);

                string sh = string.Empty;
                if (!string.Equals(A.Sheet, MapReduce.EndTimeOfDay.SheetName, StringComparison.OrdinalIgnoreCase))
                {
                    sh = A.Sheet;
                }
                int rs = CallvirtSetter ? 0 : ChildNodes;
                int cs = WriteOnly ? 0: Deselect;
                result = new TCellAddress(sh, rs + A.Row, cs + A.Col, CallvirtSetter, WriteOnly);
            }

            MapReduce.OnesComplement = result.CellRef;

        }

        private void DoEvents(int BuildLogger, int ListType, int LoadedAssembly, int ModelBinders, ExecutionState Boolean2)
        {
            if (ModelChildren.Length == 1 || ModelChildren.Length == 3)
            {
                AddResult(ModelChildren, BuildLogger, ListType, LoadedAssembly, ModelBinders, Boolean2);
                return;
            }

            BeforeStop(BuildLogger, ListType, LoadedAssembly, ModelBinders, Boolean2);                
        }

        private void BeforeStop(int BreakToken, int OpenRecent, int Milliseconds, int CurrentDomain, ExecutionState GoBackToStart) 
        {
            int r = SearchForTab(ModelChildren[0],
                BreakToken, OpenRecent, Milliseconds, CurrentDomain, GoBackToStart);
            int c = SearchForTab(ModelChildren[1],
                BreakToken, OpenRecent, Milliseconds, CurrentDomain, GoBackToStart);
            GoBackToStart.OnesComplement = new TCellAddress(BreakToken + Milliseconds + r + 1, OpenRecent + CurrentDomain + c + 1);
        }

        private static int SearchForTab(TOneCellValue ViewState, int BundleInit, int InToken, int TheItems,
            int VarianceToken, ExecutionState AdjustLocation)
        {
            ExecutionState Overlap = new ExecutionState(AdjustLocation.GraphBaseUrl);
            ViewState.SaveSettings(BundleInit, InToken, TheItems, VarianceToken, Overlap);
            double row;
            if (Overlap.OnesComplement is double)
            {
                row = (double) Overlap.OnesComplement;
            }
            else if (!SearchMode.RestartProcess(Native32.LastSearch2(Overlap.OnesComplement).Trim(), CultureInfo.InvariantCulture, out row))
                FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, Native32.LastSearch2(Native32.LastSearch2(Overlap.OnesComplement).Trim()));

            return (int)Math.Floor(row);
        }

        private static void AddResult(TOneCellValue[] Departures, int IsPartial, int IsFromFile, int IsPartialPart, int MethodInfos, ExecutionState FciEnergy)
        {
            ExecutionState Offset = new ExecutionState(FciEnergy.GraphBaseUrl);
            Departures[0].SaveSettings(IsPartial, IsFromFile, IsPartialPart, MethodInfos, Offset);
            TXlsNamedRange nr = FciEnergy.EndTimeOfDay.GetNamedRange(Native32.LastSearch2(Offset.OnesComplement), -1, FciEnergy.EndTimeOfDay.ActiveSheet);
            if (nr == null) nr = FciEnergy.EndTimeOfDay.GetNamedRange(Native32.LastSearch2(Offset.OnesComplement), -1, 0);
            if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, Native32.LastSearch2(Offset.OnesComplement));

            bool rc = false;
            bool cc = false;

            if (Departures.Length == 3)
            {
                rc = BeginInvoke(Departures[1], IsPartial, IsFromFile, IsPartialPart, MethodInfos, FciEnergy);
                cc= BeginInvoke(Departures[2], IsPartial, IsFromFile, IsPartialPart, MethodInfos, FciEnergy);
            }

            TCellAddress A = new TCellAddress(FciEnergy.EndTimeOfDay.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);

            string sh = string.Empty;
            if (!string.Equals(A.Sheet, FciEnergy.EndTimeOfDay.SheetName, StringComparison.OrdinalIgnoreCase))
            {
                sh = A.Sheet;
            }

            int newRow = rc ? 0 : IsPartialPart;
            int newCol = cc ? 0 : MethodInfos;
            FciEnergy.OnesComplement = new TCellAddress(sh, newRow + A.Row, newCol + A.Col, rc, cc);

        }

        private static bool BeginInvoke(TOneCellValue CausesDirty, int Manager, int RequiresAmount, int ChildNode, int CanWrite,
            ExecutionState TryEnd)
        {
            ExecutionState Len = new ExecutionState(TryEnd.GraphBaseUrl);
            CausesDirty.SaveSettings(Manager, RequiresAmount, ChildNode, CanWrite, Len);
            return IsInReplace2(Native32.LastSearch2(Len.OnesComplement));
        }

        private static bool IsInReplace2(string DoubleProperty)
        {
            if (string.Equals(DoubleProperty.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!string.Equals(DoubleProperty.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, DoubleProperty, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
            }

            return false;
        }


        #region IDisposable
        protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
                    if (disposing && ModelChildren != null)
                    {
                        for (int i = 0; i < ModelChildren.Length; i++)
                        {
                            if(ModelChildren[i] != null) ModelChildren[i].Dispose();
                        }
                    }
                    
				}
			}
			finally
			{
				base.Dispose(disposing);
			}

		}

		#endregion



    }
}
