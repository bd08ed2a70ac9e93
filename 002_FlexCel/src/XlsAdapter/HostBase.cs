/*
 * Holds a group of sheet-level settings (three bool flags, four records and two page break lists)
 * and writes them to an xls stream in a fixed order. WriteMembers creates Trials and Owner when
 * missing; DropTable, FindSection and GetCtorTypes use both without null checks, so it has to run
 * first. FindSection returns the size of what DropTable writes, so the two must change together.
 * ExitThread makes a copy that shares none of the four records or two lists with the original.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
    //*****************************************************************************
    //
    /// <summary>
     /// NOT PART OF THE PUBLIC API. DO NOT USE!
     /// <br/>
    /// </summary>
    internal class HostBase
    //*****************************************************************************
    {
        public bool NoMutex;
        public bool ValueOption;
        public bool MoveAllForward;
        public ReplayAdal Trials;
        public TDefaultRowHeightRecord Owner;
        public OrMatcher MachineKeyImpl;
        public TimerType ReplyIndex;
        public CookieValue ClientJoin;
        public THorizontalPageBreakList Dialog;
        public TVerticalPageBreakList UserGuid;

        /// <summary>
        /// MoveAllForward starts true and the other two flags start false. Trials, Owner,
        /// ReplyIndex and ClientJoin stay null until they are set or WriteMembers runs.
        /// </summary>
        internal HostBase()
        {

            MoveAllForward = true;

            MachineKeyImpl.ToMongoCommit();


            Dialog = new THorizontalPageBreakList();

            UserGuid = new TVerticalPageBreakList();

        }

        internal HostBase ExitThread(TCopyContext webApiActivity)
        {
            // MemberwiseClone copies the three flags and every reference. The lines below replace
            // the four records and both lists, so the copy never edits the original's objects.
            HostBase clone = (HostBase)this.MemberwiseClone();

            clone.Trials = (ReplayAdal)TBaseRecord.CopyOrNull(Trials, webApiActivity);
            clone.Owner = (TDefaultRowHeightRecord)TBaseRecord.CopyOrNull(Owner, webApiActivity);

            clone.ReplyIndex = (TimerType)TBaseRecord.CopyOrNull(ReplyIndex, webApiActivity);
            clone.ClientJoin = (CookieValue)TBaseRecord.CopyOrNull(ClientJoin, webApiActivity);


            // The page break lists are rebuilt empty and filled from the originals rather than
            // shared.
            clone.Dialog = new THorizontalPageBreakList();
            clone.Dialog.RemapNormal(Dialog);



            clone.UserGuid = new TVerticalPageBreakList();
            clone.UserGuid.AsInterfaces(UserGuid);

            return clone;
        }

        internal void ShowAll(TCellList ectx, TSheetColumns firstDS)
        {
            // The flag makes the handoff happen once. It is cleared after Trials goes to the cell
            // list and the columns, so a later call does not repeat it until the flag is set
            // again.
            if (Trials.CenterBefore)
            {
                ectx.GetOperator(Trials);
                firstDS.TryReadNext(Trials);

                Trials.CenterBefore = false;
            }
        }

        internal void DropTable(TCellList ectx, TSheetColumns firstDS, IXlsStreamWriter recordAndFormatting, TSaveData backChainType, TXlsCellRange convertGuid)
        {
            // ShowAll runs first so that any pending Trials change reaches the cells and columns
            // before Trials is written.
            ShowAll(ectx, firstDS);
            SimpleFunction.NewLines(recordAndFormatting, NoMutex);
            PaymentItem.Input1(recordAndFormatting, ValueOption);
            EventExpr.SetOffsets(recordAndFormatting, MoveAllForward);


            
            Trials.SaveToStream(recordAndFormatting, backChainType, 0);
            Owner.SaveToStream(recordAndFormatting, backChainType, 0);
            TSheetOptionsRecord.TestOut(recordAndFormatting, MachineKeyImpl);

            // The two optional records are written only when present, and FindSection counts them
            // only on the same condition.
            if (ReplyIndex != null) ReplyIndex.SaveToStream(recordAndFormatting, backChainType, 0);
            if (ClientJoin != null) ClientJoin.SaveToStream(recordAndFormatting, backChainType, 0);

            
            Dialog.GetAllModules(recordAndFormatting, backChainType, convertGuid);
            UserGuid.GetAllModules(recordAndFormatting, backChainType, convertGuid);

        }

        internal int FindSection(TXlsCellRange convertGuid)
        {
            // Adds up the sizes of the same parts DropTable writes, with a null optional record
            // counted as 0. A change to what DropTable writes needs the matching change here.
            return TFlagRecord.SourceFor() + TFlagRecord.SourceFor() + TFlagRecord.SourceFor()
                   + Trials.TotalStreamSize() + Owner.TotalStreamSize()
                   + (int)TSheetOptionsRecord.KeyDown4()
                                    + (ReplyIndex != null ? ReplyIndex.TotalStreamSize() : 0)
                                    + (ClientJoin != null ? ClientJoin.TotalStreamSize() : 0)
                                    + (int)Dialog.ReadBsonType(convertGuid) + (int)UserGuid.ReadBsonType(convertGuid)
                ;
        }

        internal void WriteMembers()
        {
            if (Trials == null) Trials = new ReplayAdal();
            if (Owner == null) Owner = new TDefaultRowHeightRecord();
        }

        internal void GetCtorTypes(TPxlStream recordAndFormatting, TPxlSaveData count)
        {
            Owner.SaveToPxl(recordAndFormatting, 0, count);


        }

        /// <summary>
        /// Takes the other instance's Owner reference itself rather than a copy, so both instances
        /// then share one record.
        /// </summary>
        internal void NoSecret(HostBase forEvent)
        {
            Owner = forEvent.Owner;

        }

        public int ResetEnum(TWorkbookGlobals type, bool v)
        {
            // Examples: a null Owner gives 255, and Flags 2 or 3 give 0. Flags 0 with v true asks
            // ExcelMetrics using the workbook. Flags 1, or v false, returns Owner.FontIndex.
            if (Owner == null) return 255;

            if ((Owner.Flags & 2) != 0) return 0;

            if (v && (Owner.Flags & 1) == 0) return ExcelMetrics.IsGroupingKey(type.TraceFailTest());

            return Owner.FontIndex;
        }
    }
}
