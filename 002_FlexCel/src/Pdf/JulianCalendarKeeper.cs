/*
 * Holds two rules that line up an earlier position with position 0 through pairs of SavedOrigin
 * points, plus the ByteCode lookup they use for indexes. Both first ask the JsonSchemaNode,
 * through GetImage, for the earlier position SelectionMark, and both fail when there is none.
 * CustomCodec takes one point from each position's own entry. DHParameters picks a row by the
 * earlier value and a column through the TypeAndMethods entry that the value at position 0
 * selects. In each case SavedOrigin.OnTextEntering writes the adjusted record at position 0.
 */
using System;

namespace FlexCel.Pdf
{
    internal class CustomCodec: CompoundAssign
    {
        /// <summary>
        /// Entries are indexed by ChangedSubject. ApplyMisfire must size the table before
        /// IntersectPoint and BreakWords fill it.
        /// </summary>
        private Model1[] ZoomManually;

        internal void ApplyMisfire(int TypeCount)
        {
            ZoomManually = new Model1[TypeCount];
        }

        internal void IntersectPoint(int Exporter, SavedOrigin MinLength)
        {
            ZoomManually[Exporter].Limit = MinLength;
        }

        internal void BreakWords(int SomeValue, SavedOrigin ExpiresColumn)
        {
            ZoomManually[SomeValue].NetModule = ExpiresColumn;
        }

        /// <summary>
        /// The entry anchor comes from the coverage index of glyph 0 and the exit anchor from the earlier
        /// glyph's coverage index. GetImage must find the earlier glyph first or nothing is changed.
        /// </summary>
        public override bool StaticCall(JsonSchemaNode ErrorPrinter, ArrayAccess ImageSize, int Advanced, int[] FormName, int AuthType, RecurExpr HasGet, ushort BaseCodec)
        {
            int Memory = ChangedSubject.ReadForward(ErrorPrinter.RedirectToUrl(0));
            if (Memory < 0 || Memory >= ZoomManually.Length) return false;

            int SelectionMark;
            if (!ErrorPrinter.GetImage(HasGet, BaseCodec, out SelectionMark)) return false;

            int PrevIndex = ChangedSubject.ReadForward(ErrorPrinter.RedirectToUrl(SelectionMark));
            if (PrevIndex < 0 || PrevIndex >= ZoomManually.Length) return false;

            // Combines the NetModule of the earlier value's entry with the Limit of position 0's
            // entry. If either point has a zero NewBsonInt32, OnTextEntering changes nothing, yet
            // true is still returned.
            ZoomManually[PrevIndex].NetModule.OnTextEntering(ZoomManually[Memory].Limit, ErrorPrinter, FakeActions.IsPluginLoaded(ErrorPrinter.RedirectToUrl(SelectionMark), FormName), AuthType, SelectionMark);
            return true;
        }
    }

    /// <summary>
    /// Rule whose SavedOrigin table is filled in this order: WriteHelp, then InstallPackage for
    /// each row, then LookupType for each slot. MakeRed supplies the TryHarder entries.
    /// </summary>
    internal class DHParameters: LeafQuad
    {
        public bool OuterIndent;
        public ByteCode HttpPortEnv;
        public ByteCode QueueDisabled;

        private TypeAndMethods[] TryHarder;

        private SavedOrigin[][] Allocation;

        internal DHParameters(bool Evaluator)
        {
            OuterIndent = Evaluator;
        }

        internal void WriteHelp(int HeadRevision)
        {
            Allocation = new SavedOrigin[HeadRevision][];
        }

        internal void InstallPackage(int OffsetLayer, int ExplainEndKey)
        {
            Allocation[OffsetLayer] = new SavedOrigin[ExplainEndKey];
        }

        internal void LookupType(int Finders, int Restarted, SavedOrigin OutputFiles)
        {
            Allocation[Finders][Restarted] = OutputFiles;
        }
        internal void MakeRed(TypeAndMethods[] SourceContext)
        {
            TryHarder = SourceContext;
        }

        public override bool StaticCall(JsonSchemaNode AInteger, ArrayAccess KeepFileOpen, int KeyValue, int[] ExitKind, int ThrowError, RecurExpr CodeSize, ushort IsComImport)
        {
            int SelectionMark;
            if (!AInteger.GetImage(CodeSize, IsComImport, out SelectionMark)) return false;

            int Memory = QueueDisabled.ReadForward(AInteger.RedirectToUrl(SelectionMark));
            if (Memory < 0 || Memory >= Allocation.Length) return false;

            int SourceIndex = HttpPortEnv.ReadForward(AInteger.RedirectToUrl(0));
            if (SourceIndex < 0 || SourceIndex >= TryHarder.Length) return false;

            // Acquired selects the column within the chosen row; a column beyond the row's length
            // is rejected.
            ushort ChunkIndex = TryHarder[SourceIndex].Acquired;
            if (ChunkIndex >= Allocation[Memory].Length) return false;
            

            SavedOrigin SystemString = Allocation[Memory][ChunkIndex];
            SavedOrigin FlushCount = TryHarder[SourceIndex].FlushCount;
            SystemString.OnTextEntering(FlushCount, AInteger, FakeActions.IsPluginLoaded(AInteger.RedirectToUrl(SelectionMark), ExitKind), ThrowError, SelectionMark);
            return true;
        }
    }

    internal abstract class ByteCode
    {
        /// <summary>
        /// Maps a value to a table index; every caller treats a negative result as not accepted.
        /// </summary>
        public abstract int ReadForward(ushort CurrentPalette);
    }
}
