/*
 * Bundles three bool flags and several record objects, with clone, write, size, default-fill and
 * lookup operations. BeginUpdate runs OptionalQuery first, then passes the flags and calls each
 * record in a fixed order. EmitWriteField adds up the matching size terms. SyncDown and
 * ContentLoaded are used without null checks in BeginUpdate and EmitWriteField, so IsMember must
 * have created them. WriteInt and RefreshButton are optional and are skipped when null.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CompareFiles
    {
        #region Variables
        public bool InnerPal;
        public bool Polygons;
        public bool EmptyTagList;
        #endregion

        #region ICloneable members
        internal CompareFiles WaitForCall(FakePolicy3 GitRepoRoot)
        {
            // MemberwiseClone copies the three flags and every field reference. The lines below
            // then replace the record references so the clone gets its own objects.
            CompareFiles rfi = (CompareFiles)MemberwiseClone();

            rfi.SyncDown = (SpecialModel)TheBuildMethod.SearchWraps(SyncDown, GitRepoRoot);
            rfi.ContentLoaded = (CryptoKeyRow)TheBuildMethod.SearchWraps(ContentLoaded, GitRepoRoot);
            // These two lines assign to rfi, so the clone gets its own copies of the
            // WriteInt and RefreshButton records.
            rfi.WriteInt = (SparkleShare)TheBuildMethod.SearchWraps(WriteInt, GitRepoRoot);
            rfi.RefreshButton = (QuartzServer)TheBuildMethod.SearchWraps(RefreshButton, GitRepoRoot);
            
            // KeywordList and LocationPrompt get new instances, which are then filled from the
            // source's lists. Because of this, the clone never shares these two list objects with
            // the original.
            rfi.KeywordList = new ErrorViewModel();
            rfi.KeywordList.EditableTail(KeywordList);

            rfi.LocationPrompt = new APersistentSet();
            rfi.LocationPrompt.GetNextChunk(LocationPrompt);

            return rfi;
        }
        #endregion

        #region TransformVisitor members
        internal void OptionalQuery(ChildPrivate LibraryVersion, BaseContext Lastname)
        {
            // The work runs only while SyncDown.KeyField is set. Clearing the flag afterwards
            // means a second call does nothing until the flag is raised again.
            if (SyncDown.KeyField)
            {
                LibraryVersion.EnsureValid(SyncDown);
                Lastname.TestElement(SyncDown);
                SyncDown.KeyField = false;
            }
        }
        #endregion

        #region Public Properties
        public SpecialModel SyncDown;
        public CryptoKeyRow ContentLoaded;
        public StdAdoDelegate AllowDocking;
        public SparkleShare WriteInt;
        public QuartzServer RefreshButton;
        public ErrorViewModel KeywordList;
        public APersistentSet LocationPrompt;
        #endregion

        internal CompareFiles()
        {
            // EmptyTagList starts true, while InnerPal and Polygons keep the default false.
            EmptyTagList = true;
            AllowDocking.IntOptional();

            // The two lists are created up front, so BeginUpdate and EmitWriteField can call them
            // without null checks.
            KeywordList = new ErrorViewModel();
            LocationPrompt = new APersistentSet();
        }

        internal void BeginUpdate(ChildPrivate DialogState, BaseContext OptionalValue, JReMatcher ChildPopup, CompletionData EventParsing, TXlsCellRange Durable)
        {
            // OptionalQuery runs before anything is written, so any SyncDown change it makes is
            // part of the output.
            OptionalQuery(DialogState, OptionalValue);
            GuessFileType.GetRealSize(ChildPopup, InnerPal);
            FieldsWrapper.PrintByteArray(ChildPopup, Polygons);
            VectorReader.TestRegex(ChildPopup, EmptyTagList);
            SyncDown.FindTool(ChildPopup, EventParsing, 0);
            ContentLoaded.FindTool(ChildPopup, EventParsing, 0);
            GenericArg.ShouldHave(ChildPopup, AllowDocking);
            // WriteInt and RefreshButton are optional and are skipped when null. Both lists
            // receive the same Durable range.
            if (WriteInt != null) WriteInt.FindTool(ChildPopup, EventParsing, 0);
            if (RefreshButton != null) RefreshButton.FindTool(ChildPopup, EventParsing, 0);
            KeywordList.MainTeardown(ChildPopup, EventParsing, Durable);
            LocationPrompt.MainTeardown(ChildPopup, EventParsing, Durable);
        }

        #region Size
        internal int EmitWriteField(TXlsCellRange FlowDirection)
        {
            // Null optional records add 0 and each list is sized for FlowDirection. The checked
            // sum throws OverflowException if it exceeds int range.
            return checked(VBDemo.ShouldRetry() +
                VBDemo.ShouldRetry() +
                VBDemo.ShouldRetry() +
                SyncDown.GetIntProperty() +
                ContentLoaded.GetIntProperty() +
                (int)GenericArg.StartUndoGroup() +
                (WriteInt ==  null ? 0 : WriteInt.GetIntProperty()) +
                (RefreshButton ==  null ? 0 : RefreshButton.GetIntProperty()) +
                (int)KeywordList.UpdateValue(FlowDirection) +
                (int)LocationPrompt.UpdateValue(FlowDirection));
        }
        #endregion

        internal void IsMember()
        {
            // Only missing records are created; existing ones are kept as they are.
            if (SyncDown == null) SyncDown = new SpecialModel();
            if (ContentLoaded == null) ContentLoaded = new CryptoKeyRow();

        }

        internal void EqualityEnum(OidGenerator LastIndexSize, WriteDelegate RawDocument)
        {
            ContentLoaded.CallReset(LastIndexSize, 0, RawDocument);
        }

        internal void Parenthesized(CompareFiles InitString)
        {
            // The clone shares the same ContentLoaded object as InitString.
            ContentLoaded = InitString.ContentLoaded;
        }

        #region IsFromDecimal
        public int Defiddler(TCustomTableStyleData FirstInWins, bool SizeOnDisk)
        {
            // The checks are ordered. A missing ContentLoaded gives 255. If bit value 2 of
            // IsConfirmed is set, the result is 0 regardless of SizeOnDisk. Otherwise, SizeOnDisk
            // with bit value 1 clear uses the style data, and anything else returns CheckedToken.
            // Example: IsConfirmed 3 gives 0; IsConfirmed 1 with SizeOnDisk gives CheckedToken.
            if (ContentLoaded == null) return 255;

            if ((ContentLoaded.IsConfirmed & 2) != 0) return 0;

            if (SizeOnDisk && (ContentLoaded.IsConfirmed & 1) == 0)
            {
                return ExcelMetrics.IsAlive(FirstInWins.LockToETag());
            }

            return ContentLoaded.CheckedToken;
        }
        #endregion
    }
}
