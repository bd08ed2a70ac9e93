/*
 * Loads the globals section of one workbook and maintains the Resource4 array. PeekMessage
 * attaches a fresh InvertIfAction to the stream and reads records until it reads the value 10.
 * When the collected state matches the stream and the version is not Excel2003, it applies that
 * state through ItemBox. It then fills defaults with SendPlotPoints, calls
 * Authenticator.RemoveTrigger and remaps format entries through ArrayIndex before detaching the
 * load state. Create2, StartPayment and FindLoadInNext resize Resource4 by building a new array.
 * The private size helpers count a null item as 0, or as 8 in GetViewSource.
 */
using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
    /// This object keeps the status of the current ExcelFile in one object.
    /// </summary>
    partial class OwinHttpWriter:NonceRow
    {
        internal override void PeekMessage(TwoFactorInput dataStream, SimpleJob1 globalsSection)
        {
            InvertIfAction loadState = new InvertIfAction();
            dataStream.GoToTab(loadState);

            int recordId;
            do
            {
                // IsFull is read before CommitSingle advances the stream, so the record that ends
                // the loop is still committed.
                recordId = dataStream.CallbackSwitch.IsFull;
                dataStream.CommitSingle(true);
            }
            while (recordId != 10);

            if (loadState.FolderOpen == dataStream.DbConfig && loadState.YuiLoaderHttp == dataStream.SharedKey
                && loadState.Timeoutable.Count > 0 && dataStream.LineKey != FlexCel.Core.TXlsBiffVersion.Excel2003)
            {
                ItemBox.GetSplitValues(loadState.Timeoutable, this);
            }

            // Globals are created here only when none were passed in. A globalsSection that was
            // passed in is assigned only after all the setup steps below have run.
            SendPlotPoints(globalsSection == null);
            Authenticator.RemoveTrigger();
            ArrayIndex();
            dataStream.GoToTab(null);

            if (globalsSection != null) RequiredList = globalsSection;
        }

        /// <summary>
        /// Appends one null slot, or creates a one-slot array. StartPayment fills the new last
        /// slot. Callers of Create2 alone must fill it themselves before the index accessors read
        /// it.
        /// </summary>
        public void Create2()
        {
            if (Resource4 == null)
            {
                Resource4 = new StubConnection[1];
                return;
            }

            Array.Resize(ref Resource4, Resource4.Length + 1);
        }

        public void StartPayment()
        {
            Create2();
            Resource4[Resource4.Length - 1] = new StubConnection();
        }

        /// <summary>
        /// Out-of-range indices are ignored. Removing the last entry shrinks the array in place.
        /// Otherwise the other entries are copied in order, so removing index 1 of [a, b, c] gives
        /// [a, c].
        /// </summary>
        public void FindLoadInNext(int index)
        {
            if (Resource4 == null || Resource4.Length == 0) return;
            if (index < 0 || index >= Resource4.Length) return;

            if (index == Resource4.Length - 1)
            {
                Array.Resize(ref Resource4, Resource4.Length - 1);
                return;
            }

            StubConnection[] remaining = new StubConnection[Resource4.Length - 1];
            int k = 0;
            for (int i = 0; i < Resource4.Length; i++)
            {
                if (i == index) continue;
                remaining[k] = Resource4[i];
                k++;
            }
            Resource4 = remaining;
        }

        public void SendPlotPoints(bool createGlobals)
        {
            if (createGlobals && RequiredList == null) RequiredList = SimpleJob1.TryDestruct(4, -1);
            if (RootUsingScope == null) RootUsingScope = new MvxReference();

            if (Resource4 == null)
            {
                Resource4 = new StubConnection[1];
                Resource4[0] = new StubConnection();
            }

            ArrivalTime.ReadKey(this);
            StringA.ReadBlob(Authenticator, this);

            // Adds a default font entry when WrappedTarget is empty, so font index 0 exists for
            // lookups such as ExistingEvent.
            if (WrappedTarget.Numerator == 0)
            {
                WrappedTarget.DeleteEmail(new ReactiveObject(new FlexCel.Core.TFlxFont(), false));
            }
        }

        internal void ArrayIndex()
        {
            FallbackInvoke(ArrivalTime);
            FallbackInvoke(StringA);
        }

        /// <summary>
        /// Maps each entry's ChunkNumber through Posted.GetInterceptor and its IsInProgress through
        /// IsShuttingDown.Mixins. Only entries where either value changes are updated, through
        /// CreateBaseName.
        /// </summary>
        private void FallbackInvoke(NoiseData formats)
        {
            for (int i = 0; i < formats.Numerator; i++)
            {
                bool changed = false;

                int newChunkNumber = Posted.GetInterceptor(formats[i].ChunkNumber);
                if (newChunkNumber != formats[i].ChunkNumber) changed = true;

                int newInProgress = IsShuttingDown.Mixins(formats[i].IsInProgress);
                if (newInProgress != formats[i].IsInProgress) changed = true;

                if (changed)
                {
                    formats.CreateBaseName(i, new Action(() =>
                    {
                        formats[i].ChunkNumber = newChunkNumber;
                        formats[i].IsInProgress = newInProgress;
                    }));
                }
            }
        }

        /// <summary>
        /// Sums GetIndexOf over the array. A null array or null element adds 0.
        /// </summary>
        private int IsStreamEnd(MvxSetupState[] items)
        {
            if (items == null) return 0;

            int result = 0;
            foreach (MvxSetupState item in items)
            {
                result += GetIndexOf(item);
            }
            return result;
        }

        private int GetIndexOf(MvxSetupState item)
        {
            if (item == null) return 0;
            return item.SimplePInvoke();
        }

        /// <summary>
        /// Unlike GetIndexOf, a null item counts as 8. ServicesFor uses this only for TargetAlias,
        /// which is written with Substitute10 instead of FormatJson.
        /// </summary>
        private int GetViewSource(MvxSetupState item)
        {
            if (item == null) return 8;
            return item.SimplePInvoke();
        }
    }
}
