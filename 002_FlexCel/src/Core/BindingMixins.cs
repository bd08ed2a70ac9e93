/*
 * Sorts the lines of a range by key values on top of DbMetadata. InvokeObject reads the optional
 * arguments into a by-column flag, one sort order per key, and 1-based key positions. ReadSections
 * then builds one BasicBehavior per row, or per column when the flag is set, holding that line's
 * key values. The base Evaluate calls InvokeObject before it evaluates the range, so EvaluateNext
 * yields the flag first, then the orders, then the keys. AppendPrintTo and RenameProject read
 * cells of a region through Defaulto.Adjust, while GetDialogUrl and TestTake2 read an in-memory
 * array.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class BindingMixins: DbMetadata
    {
        internal BindingMixins(int StreamsToSend, TParsedTokenKind OptionKeyword, TFunctionAndCache ToDoSynonym)
            : base(StreamsToSend, OptionKeyword, ToDoSynonym)
        {
        }

        /// <summary>
        /// Returns null on success, or the error value that becomes the formula result. All outputs
        /// are set to defaults first, so every early return leaves them assigned. The
        /// ArrayContainer[] output stays null in this class.
        /// </summary>
        protected override object InvokeObject(TParsedTokenList GivenName, TFormulaCellContext CorObjectValue, TEvalState MaxCount, TEvaluationId OptionalValue, out bool Synthesized, out TSortOrder[] Country, out int[] SyntaxErrors, out ArrayContainer[] Algorithm)
        {
            SyntaxErrors = null;
            Algorithm = null;
            Country = null;
            Synthesized = false;

            // The flag argument is read only when Location exceeds 3. A ServiceAdded or null
            // argument keeps false, and a value that UpdateSeats cannot turn into a bool gives
            // ErrValue.
            if (this.Location > 3)
            {
                object ItemHideGrid = GivenName.EvaluateNext(CorObjectValue, MaxCount, OptionalValue);
                if (ItemHideGrid is TFlxFormulaErrorValue) return ItemHideGrid;
                if (ItemHideGrid != null && !(ItemHideGrid is ServiceAdded) && !TParsedToken.UpdateSeats(ItemHideGrid, out Synthesized))
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }

            // The default is a single ascending order. It is kept when Location is 2 or less, or
            // when the argument is ServiceAdded, because FromBgr then calls neither delegate.
            TSortOrder[] Local_NewSortOrder = new TSortOrder[1] { TSortOrder.Ascending };
            if (this.Location > 2)
            {
                object ItemNewSortOrder = GivenName.EvaluateNext(CorObjectValue, MaxCount, OptionalValue);
                if (ItemNewSortOrder is TFlxFormulaErrorValue) return ItemNewSortOrder;

                // The first delegate resizes the order array to the argument's length. The second
                // accepts only -1 or 1 per entry, so {1,-1} gives Ascending, Descending, while 0
                // or 2 makes FromBgr return ErrValue.
                TFlxFormulaErrorValue SortOrderError = FromBgr(ItemNewSortOrder,
                    delegate(int IncludeMdc)
                    {
                        Local_NewSortOrder = new TSortOrder[IncludeMdc];
                        return;
                    },
                    delegate(int IsBound, int InvokeAccessor)
                    {
                        if (InvokeAccessor != -1 && InvokeAccessor != 1) return false;
                        Local_NewSortOrder[IsBound] = this.MoveItem(InvokeAccessor);
                        return true;
                    });
                // FromBgr returns 255 when every entry was accepted; any other value is a real
                // error and is passed out as the result.
                if (SortOrderError != (TFlxFormulaErrorValue)255)
                {
                    return SortOrderError;
                }
            }

            Country = Local_NewSortOrder;

            // The default key is position 1, the first element of each line.
            int[] Local_NewKeys = new int[] { 1 };
            if (this.Location > 1)
            {
                object ItemNewKeys = GivenName.EvaluateNext(CorObjectValue, MaxCount, OptionalValue);
                if (ItemNewKeys is TFlxFormulaErrorValue) return ItemNewKeys;

                TFlxFormulaErrorValue KeysError = FromBgr(ItemNewKeys,
                    delegate(int IncludeMdc)
                    {
                        Local_NewKeys = new int[IncludeMdc];
                        return;
                    },
                    delegate(int IsBound, int CommandTexts)
                    {
                        // Key positions are 1-based, so zero and negative values are rejected
                        // here. The upper bound is checked later, against the range size, inside
                        // the ReadSections fillers.
                        if (CommandTexts <= 0) return false;

                        //Column Index
                        Local_NewKeys[IsBound] = CommandTexts;
                        return true;
                    });
                if (KeysError != (TFlxFormulaErrorValue)255)
                {
                    return KeysError;
                }
            }

            SyntaxErrors = Local_NewKeys;

            // A single order applies to every key: orders {Descending} with keys {2,3} become
            // {Descending, Descending}.
            if (Country.Length == 1 && SyntaxErrors.Length > 1)
            {
                TSortOrder NewSortOrder = Country[0];
                Country = new TSortOrder[SyntaxErrors.Length];
                for (int i = 0; i < Country.Length; i++)
                {
                    Country[i] = NewSortOrder;
                }
            }

            // After broadcasting, each key needs its own order. For example, orders {Ascending,
            // Descending} with keys {1} fail here with ErrValue.
            if (Country.Length != SyntaxErrors.Length)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }

            return null;
        }

        /// <summary>
        /// Fills WrappedObject with one entry per line, from the cell region when Devices is set,
        /// otherwise from the array; with neither it returns ErrNA. LastEventId selects by-column
        /// reading. A filler returns false when a key lies beyond the line length, and that becomes
        /// ErrValue.
        /// </summary>
        protected override object ReadSections(TFormulaCellContext Scheduler, TEvalState ReqStream, TEvaluationId ChildNodes, TCellRef Devices, bool LastEventId, BasicBehavior[] WrappedObject, TCellRef DefaultFlags, int[] DetailKey, TSortOrder[] MappingStore, object[,] OrderReference, ArrayContainer[] Immortal)
        {
            if (Devices != null)
            {
                if (LastEventId)
                {
                    if (!RenameProject(Scheduler, ReqStream, ChildNodes, WrappedObject, Devices, DefaultFlags, DetailKey, MappingStore)) return TFlxFormulaErrorValue.ErrValue;
                }
                else
                {
                    if (!AppendPrintTo(Scheduler, ReqStream, ChildNodes, WrappedObject, Devices, DefaultFlags, DetailKey, MappingStore)) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            else if (OrderReference != null)
            {
                if (LastEventId)
                {
                    if (!TestTake2(WrappedObject, OrderReference, DetailKey, MappingStore, Scheduler.Workbook.OptionsDates1904)) return TFlxFormulaErrorValue.ErrValue;
                }
                else
                {
                    if (!GetDialogUrl(WrappedObject, OrderReference, DetailKey, MappingStore, Scheduler.Workbook.OptionsDates1904)) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            else
            {
                return TFlxFormulaErrorValue.ErrNA;
            }

            return null;
        }

        /// <summary>
        /// Builds one entry per row, from CorThread's GetterRole to SpaWaxing's. Each key picks
        /// column CorThread.Scrollable + key - 1, so for columns 3 to 6 key 2 reads column 4, and
        /// key 5 fails the width check of 4.
        /// </summary>
        static bool AppendPrintTo(TFormulaCellContext DirectlyToMe, TEvalState IsRecurContext, TEvaluationId Departures, BasicBehavior[] NavigateUri, TCellRef CorThread, TCellRef SpaWaxing, int[] ProcessId, TSortOrder[] TimeLocked)
        {
            for (int i = CorThread.GetterRole; i <= SpaWaxing.GetterRole; i++)
            {
                object[] ItemResults = new object[ProcessId.Length];
                for (int j = 0; j < ProcessId.Length; j++)
                {
                    if (ProcessId[j] <= 0 || ProcessId[j] > SpaWaxing.Scrollable - CorThread.Scrollable + 1) return false;

                    ItemResults[j] = CorThread.Defaulto.Adjust(CorThread.FireMethod, i, CorThread.Scrollable + ProcessId[j] - 1, -1, IsRecurContext, Departures);

                    //Errors are NEVER propagated, as if you get an error in a sorted list, all the list would become an error, because row j would not be equal to row j - 1.
                }

                // The row offset from the region start is both the entry's own index and the slot
                // it fills.
                NavigateUri[i - CorThread.GetterRole] = new BasicBehavior(i - CorThread.GetterRole, ItemResults, TimeLocked, null, DirectlyToMe.Workbook.OptionsDates1904);
            }
            return true;
        }

        /// <summary>
        /// Column-wise counterpart of AppendPrintTo: one entry per column (Scrollable), with keys
        /// counted down the rows from Jobtype.GetterRole and checked against the number of rows.
        /// </summary>
        static bool RenameProject(TFormulaCellContext AsToken, TEvalState EndRegexType, TEvaluationId Inches, BasicBehavior[] MaxQueueSize, TCellRef Jobtype, TCellRef IsTraceEnabled, int[] ResponseType, TSortOrder[] PropInt)
        {
            for (int i = Jobtype.Scrollable; i <= IsTraceEnabled.Scrollable; i++)
            {
                object[] ItemResults = new object[ResponseType.Length];
                for (int j = 0; j < ResponseType.Length; j++)
                {
                    if (ResponseType[j] <= 0 || ResponseType[j] > IsTraceEnabled.GetterRole - Jobtype.GetterRole + 1) return false;

                    ItemResults[j] = Jobtype.Defaulto.Adjust(Jobtype.FireMethod, Jobtype.GetterRole + ResponseType[j] - 1, i, -1, EndRegexType, Inches);

                    //Errors are NEVER propagated, as if you get an error in a sorted list, all the list would become an error, because row j would not be equal to row j - 1.
                }

                MaxQueueSize[i - Jobtype.Scrollable] = new BasicBehavior(i - Jobtype.Scrollable, ItemResults, PropInt, null, AsToken.Workbook.OptionsDates1904);
            }
            return true;
        }

        /// <summary>
        /// Array version for row mode: entry i holds, for each key, the element in row i at column
        /// key - 1. A key larger than the column count returns false.
        /// </summary>
        static bool GetDialogUrl(BasicBehavior[] BaseURI, object[,] SpaRoom10, int[] Payload, TSortOrder[] LuisServices, bool CountChanged)
        {
            for (int i = 0; i < SpaRoom10.GetLength(0); i++)
            {
                object[] ItemResults = new object[Payload.Length];
                for (int j = 0; j < Payload.Length; j++)
                {
                    if (Payload[j] <= 0 || Payload[j] > SpaRoom10.GetLength(1)) return false;

                    ItemResults[j] = SpaRoom10[i, Payload[j] - 1];
                }

                BaseURI[i] = new BasicBehavior(i, ItemResults, LuisServices, null, CountChanged);
            }

            return true;
        }

        /// <summary>
        /// Array version for column mode: entry i comes from column i, with each key choosing row
        /// key - 1, checked against the row count.
        /// </summary>
        static bool TestTake2(BasicBehavior[] HasSetter, object[,] RetentionDays, int[] HasYield, TSortOrder[] ClrType, bool MimeTypes)
        {
            for (int i = 0; i < RetentionDays.GetLength(1); i++)
            {
                object[] ItemResults = new object[HasYield.Length];
                for (int j = 0; j < HasYield.Length; j++)
                {
                    if (HasYield[j] <= 0 || HasYield[j] > RetentionDays.GetLength(0)) return false;

                    ItemResults[j] = RetentionDays[HasYield[j] - 1, i];
                }

                HasSetter[i] = new BasicBehavior(i, ItemResults, ClrType, null, MimeTypes);
            }

            return true;
        }
    }
}
