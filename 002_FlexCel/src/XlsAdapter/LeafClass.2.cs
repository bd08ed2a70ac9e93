/*
 * Keeps a list of T entries with a limit held in LocalConstant, sorting it lazily and tracking
 * whether it is still sorted. BlobSizeHeader finds an entry by setting a key on the GenericInst
 * probe and running a binary search. ReadByteAsync emits either the whole list or a range chosen
 * by the overridable GetStreamCount. InflateMember follows the same branching and limit to return
 * the matching CreateTextMap figure, so the two must stay in step.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal abstract class LeafClass<T> : AboutDialog where T : CV_CFL_FPKG
    {
        /// <summary>
        /// Limit on how many entries are emitted. Entries beyond it stay in the list but are cut
        /// off or reported.
        /// </summary>
        protected int LocalConstant;
        protected int NamesBuilder;
        /// <summary>
        /// True while IdDictionary is known to be sorted. Any replacement through the indexer
        /// clears it.
        /// </summary>
        protected bool CheckIdRequest;
        /// <summary>
        /// Search probe for BlobSizeHeader. This class never assigns it, yet BlobSizeHeader
        /// dereferences it.
        /// </summary>
        protected T GenericInst;
        protected List<T> IdDictionary;

        public abstract void CollectNodes(int startTime, int endTime, int GlyphSheight, bool CompileModules);

        internal LeafClass(int WillThrow)
        {
            LocalConstant = WillThrow;
            CheckIdRequest = false;
            IdDictionary = new List<T>();
        }

        /// <summary>
        /// Replaces an existing slot, so LookupType must be below Count or List throws
        /// ArgumentOutOfRangeException. The new value may break the order, hence the flag reset.
        /// </summary>
        protected void AddBoundsToLML(T DefaultGeneric, int LookupType)
        {
            IdDictionary[LookupType] = DefaultGeneric;
            CheckIdRequest = false;
        }

        internal T this[int ContactUS]
        {
            get { return IdDictionary[ContactUS]; }
            set
            {
                AddBoundsToLML(value, ContactUS);
            }
        }

        public CV_CFL_FPKG RecordLogging(int testCases)
        {
            return (CV_CFL_FPKG)IdDictionary[testCases];
        }

        public int RemapBlockCopy()
        {
            return IdDictionary.Count;
        }

        /// <summary>
        /// Count capped at the limit: a limit of 10 with 12 entries gives 10, and with 7 entries
        /// gives 7.
        /// </summary>
        public int GenTestForInts()
        {
            if (IdDictionary.Count >= LocalConstant) return LocalConstant;
            else return IdDictionary.Count;
        }

        public bool GetClient()
        {
            return IdDictionary.Count > LocalConstant;
        }

        internal void ToFunc()
        {
            IdDictionary.Clear();
        }

        /// <summary>
        /// Sort uses T's default comparer, so T must be comparable or List.Sort throws
        /// InvalidOperationException.
        /// </summary>
        internal void AcceptJson()
        {
            IdDictionary.Sort();
            CheckIdRequest = true;
        }

        /// <summary>
        /// Sorts first if needed. On a miss, BinarySearch returns the complement of the insertion
        /// point: searching keys 3, 7, 9 for 8 gives -3, so AnimationSpeed becomes 2 and the result
        /// is false.
        /// </summary>
        internal bool BlobSizeHeader(int DrawingCanvas, out int AnimationSpeed)
        {
            if (!CheckIdRequest)
                AcceptJson();

            GenericInst.Paintcan = DrawingCanvas;

            AnimationSpeed = IdDictionary.BinarySearch(0, IdDictionary.Count, GenericInst, null);
            bool I3UUnknownImpl = AnimationSpeed >= 0;
            if (AnimationSpeed < 0)
                AnimationSpeed = ~AnimationSpeed;

            return I3UUnknownImpl;
        }

        /// <summary>
        /// Writes nothing when SafeAdd is 0. Otherwise it sorts and writes a header holding
        /// NamesBuilder and 2 + SafeAdd * NewScreenshot. It then writes the count and SafeAdd
        /// entries starting at index NumericPrecision. The checked ushort casts throw
        /// OverflowException above 65535.
        /// </summary>
        private void GetNestedTypes(ComponentDTO UintArray, OutputBehavior WikiTextParserTest, int NumericPrecision, int SafeAdd)
        {
            if (SafeAdd > 0)
            {
                AcceptJson();

                int x = SafeAdd;

                checked
                {
                    UintArray.NormalizeLine((ushort)NamesBuilder, (ushort)(2 + SafeAdd * CV_CFL_FPKG.NewScreenshot));
                }
                UintArray.SlopesEqual(checked((ushort)x));

                for (int j = NumericPrecision; j < checked(NumericPrecision + SafeAdd); j++)
                {
                    UintArray.SetupBase(IdDictionary[j].TruncateDb(), CV_CFL_FPKG.NewScreenshot);
                }
            }
        }

        /// <summary>
        /// The default returns start -1 and leaves the count at the caller's 0, so ParseNumberNaN
        /// writes nothing unless a subclass overrides this.
        /// </summary>
        protected virtual void GetStreamCount(FlexCel.Core.TXlsCellRange UsingLzcnt, ref int StorageFactory, ref int NextModIndex)
        {
            AcceptJson();
            StorageFactory = -1;
        }

        /// <summary>
        /// Zero entries give 0, matching GetNestedTypes writing nothing. Three entries give 6 + 3 *
        /// NewScreenshot.
        /// </summary>
        internal static long CreateTextMap(int VIRT)
        {
            if (VIRT == 0)
                return 0;

            return checked(6 + VIRT * CV_CFL_FPKG.NewScreenshot);
        }

        internal void ReadByteAsync(ComponentDTO Dofn, OutputBehavior FindStateByIndex, FlexCel.Core.TXlsCellRange CellsBoard)
        {
            if (CellsBoard == null)
            {
                StartSSH(Dofn, FindStateByIndex);
            }
            else
            {
                ParseNumberNaN(Dofn, FindStateByIndex, CellsBoard);
            }
        }

        /// <summary>
        /// When the list is over the limit, the error goes to BinaryGcd if IsOnProvider is set, and
        /// is traced if tracing is enabled. Either way, only the first GenTestForInts entries are
        /// written.
        /// </summary>
        internal void StartSSH(ComponentDTO ObjectKey, OutputBehavior CoefficientList)
        {
            if (GetClient())
            {
                if (CoefficientList.IsOnProvider)
                    PartialInvoker.BinaryGcd(XlsErr.ErrTooManyPageBreaks);

                if (FlexCel.Core.FlexCelTrace.Enabled)
                    FlexCel.Core.FlexCelTrace.TestLengthTwo(new FlexCel.Core.TXlsTooManyPageBreaksError(PartialInvoker.RecordEvents(XlsErr.ErrTooManyPageBreaks), ObjectKey.FoldersPath));
            }

            GetNestedTypes(ObjectKey, CoefficientList, 0, GenTestForInts());
        }

        /// <summary>
        /// Unlike StartSSH, this method clamps to LocalConstant only when IsOnProvider is false.
        /// </summary>
        internal void ParseNumberNaN(ComponentDTO ContentDisposition, OutputBehavior ArgumentValues, FlexCel.Core.TXlsCellRange SsimModels)
        {
            int DisposableInstances = 0;
            int CoefficientTag = 0;
            GetStreamCount(SsimModels, ref DisposableInstances, ref CoefficientTag);

            if (CoefficientTag > LocalConstant)
            {
                if (ArgumentValues.IsOnProvider)
                    PartialInvoker.BinaryGcd(XlsErr.ErrTooManyPageBreaks);
                else CoefficientTag = LocalConstant;

                if (FlexCel.Core.FlexCelTrace.Enabled)
                    FlexCel.Core.FlexCelTrace.TestLengthTwo(new FlexCel.Core.TXlsTooManyPageBreaksError(PartialInvoker.RecordEvents(XlsErr.ErrTooManyPageBreaks), ContentDisposition.FoldersPath));
            }

            GetNestedTypes(ContentDisposition, ArgumentValues, DisposableInstances, CoefficientTag);
        }

        internal long InflateMember(FlexCel.Core.TXlsCellRange GeneratableMethod)
        {
            if (GeneratableMethod == null)
                return GetContainer();
            else return IntSpecGroups(GeneratableMethod);
        }

        internal long GetContainer()
        {
            return LeafClass<T>.CreateTextMap(GenTestForInts());
        }

        /// <summary>
        /// Clamps without any error path, matching the non-IsOnProvider case of ParseNumberNaN.
        /// </summary>
        internal long IntSpecGroups(FlexCel.Core.TXlsCellRange DynamicLib)
        {
            int DisposableInstances = 0;
            int CoefficientTag = 0;
            GetStreamCount(DynamicLib, ref DisposableInstances, ref CoefficientTag);

            if (CoefficientTag > LocalConstant) CoefficientTag = LocalConstant;

            return LeafClass<T>.CreateTextMap(CoefficientTag);
        }
    }
}
