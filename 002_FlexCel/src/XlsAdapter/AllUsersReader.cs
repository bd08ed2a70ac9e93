/*
 * Holds a workbook's drawing-group record tree: a root container record plus a record cache that
 * is handed to every record built here. Setup reads the tree from a leading record and its
 * continuation records. TestForEach builds or completes a default tree for editing.
 * CompleteInterval writes the tree back, and BeforeSelf measures its size. A null root means
 * nothing is loaded: Setup needs it null, while the write and size methods do nothing or return 0.
 * Every cache-typed property returns the same cache object.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class AllUsersReader
    {
        #region Private Variables
        /// <summary>
        /// Root container of the tree. It is null until Setup or TestForEach creates it, and again
        /// after Reset.
        /// </summary>
        private TContainerRecord fUsersBin;
        private TDrawingGroupCache fVariableImport;
        private readonly TBiffRecordId fConstraint;
        /// <summary>
        /// Prefix buffer of length inputSize. Its length is the number of bytes skipped at the
        /// start of every record Setup reads, and the starting offset and size for the write and
        /// size passes.
        /// </summary>
        private readonly byte[] fUsersInfo;
        #endregion

        #region .Ctor

        internal AllUsersReader(TBiffRecordId constraint, int inputSize)
        {
            fVariableImport = new TDrawingGroupCache();
            fConstraint = constraint;
            fUsersInfo = new byte[inputSize];

            // The fixed bytes are set only when index 12 is in range; shorter buffers stay all
            // zero.
            if (fUsersInfo.Length > 12)
            {
                fUsersInfo[0] = 0x66; fUsersInfo[1] = 0x8; fUsersInfo[12] = 2 ;
            }
        }
        #endregion

        #region Structure
        internal TDrawingGroupCache UsersCollection { get { return fVariableImport; } }

        /// <summary>
        /// The record cache of the drawing group, under the names the sheet drawings make their
        /// records with.
        /// </summary>
        internal TDrawingGroupCache Globals => UsersCollection;
        internal TDrawingGroupCache OutLevel => UsersCollection;
        internal TDrawingGroupCache hintsWriter => UsersCollection;
        internal TDrawingGroupCache ff234a0a8960844ab85c4c3665d10e35a => UsersCollection;

        /// <summary>
        /// The record cache of the drawing group, whose picture store (FIsAliased) the xlsx writer
        /// sorts before it looks pictures up.
        /// </summary>
        internal TDrawingGroupCache Container => UsersCollection;

        /// <summary>
        /// The picture store of the drawing group, or null when it has none; the workbook counts
        /// its pictures (ImageCount).
        /// </summary>
        internal TPictureStoreRecord Images => ListBuffer;

        /// <summary>The picture store (<see cref="Images"/>), under the name the xlsx writer reads it by.</summary>
        internal TPictureStoreRecord o25e30188b1bf4bb58e6893d9d46e4f2d => Images;

        /// <summary>
        /// Clears the root and starts an empty cache, so Setup can run again without throwing.
        /// </summary>
        internal void Reset()
        {
            fUsersBin = null;
            fVariableImport = new TDrawingGroupCache();
        }

        internal void ResetIfReducedSizeIsMoreThanHalf()
        {
            // Resets only when a root exists, the cache has a LazyCollection, and that
            // collection's LoadMenu returns true.
            if (fUsersBin != null && fVariableImport.LazyCollection != null && fVariableImport.LazyCollection.LoadMenu())
            {
                Reset();
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// True for any nonzero inputSize, including the one-byte case where no fixed bytes were
        /// set.
        /// </summary>
        internal bool ContainsUsersInfo { get { return fUsersInfo.Length != 0; } }

        /// <summary>
        /// Reads a prefix as long as fUsersInfo, then a record header, and builds the root from it.
        /// It then feeds data through NullTarget.GetVarNames until the root's AddMatcher reports
        /// completion. ii is the read offset within the current record np.
        /// </summary>
        internal void Setup(ExcelFile xls, TRecordLoader criterialIndex, LeafIndex ltcn, bool pseudoRead)
        {
            TDrawingContext se = new TDrawingContext(0, null, null, null, null, null, null, null, null, null);
            // A second load without Reset is treated as an invalid file.
            if (fUsersBin != null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            int ii = 0;
            TXlsRecord np = ltcn;
            TXlsRecord np2 = ltcn;
            // The prefix bytes are read only to move ii past them; frmla is not used afterwards.
            var frmla = new byte[fUsersInfo.Length];
            TContinuedRecordData.ReadAll(ref np, ref ii, frmla);
            var twoOfThree = new TDrawingRecordHeader();
            TContinuedRecordData.ReadAll(ref np, ref ii, twoOfThree.p6c19112714574adfb2f52980d8e97a70);
            fUsersBin = new TContainerRecord(twoOfThree, fVariableImport, se, null);
            while (!fUsersBin.AddMatcher())
            {
                // The current record and its continuations are used up, but the tree is not
                // complete, so the next record is taken from the loader.
                if (np.NextContinue == null && ii == np.OwnDataSize)
                {
                    np2 = criterialIndex.SendNull();
                    // The next record must carry id 2150 when the constraint is MovableWidth, and
                    // 235 otherwise. Any other record makes the file invalid.
                    if (fConstraint == TBiffRecordId.MovableWidth)
                    {
                        if (np2.OriginalAsset != 2150)
                        {
                            np2 = null;
                        }
                    }
                    else if (np2.OriginalAsset != 235)
                    {
                        np2 = null;
                    }

                    if (np2 == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    np = np2;
                    // Each following record begins with a prefix of the same length, which is
                    // skipped.
                    ii = fUsersInfo.Length;
                }

                NullTarget.GetVarNames(xls, fUsersBin, ref np, ref ii, ContainsUsersInfo, pseudoRead, criterialIndex, fVariableImport, se);
            }
        }

        /// <summary>
        /// Loads the drawing group from the record the sheet loader read and the continuation
        /// records that follow it; see Setup.
        /// </summary>
        internal void WriteTo(ExcelFile xls, TRecordLoader loader, LeafIndex record, bool pseudoRead)
        {
            Setup(xls, loader, record, pseudoRead);
        }

        internal TPictureStoreRecord ListBuffer
        {
            get
            {
                if (UsersCollection == null) return null;
                return UsersCollection.FIsAliased;
            }
        }

        /// <summary>
        /// Writes the tree. RunImmortal serialises the tree into a DummyTool over fUsersInfo,
        /// starting at offset 0 with byteSize set to the prefix length. OpenAssembly then gets the
        /// final offset, and TestAddGet completes the output.
        /// </summary>
        internal void CompleteInterval(IXlsStreamWriter sf, TSaveData ih)
        {
            if (fUsersBin == null) return;

            DummyTool loadImage = new DummyTool(sf.yb6f990049d2e49088d77bc784cedeed5, fUsersInfo);

            int ii = 0;
            int byteSize = fUsersInfo.Length;
            int pckId = (int)fConstraint;

            // The record id passed depends on the constraint: 2150 for MovableWidth, 0x3C
            // otherwise.
            fUsersBin.RunImmortal(ih.EndXPos.Xls, ref ii, ref byteSize, ref pckId, loadImage, fConstraint == TBiffRecordId.MovableWidth ? 2150 : 0x3C, fUsersInfo.Length);

            loadImage.OpenAssembly(0, ii);

            fUsersBin.TestAddGet(sf, ih, loadImage);
        }

        /// <summary>
        /// Runs the same RunImmortal pass without a writer and returns the accumulated byteSize,
        /// which starts at the prefix length.
        /// </summary>
        internal long BeforeSelf(ExcelFile xls)
        {
            if (fUsersBin == null) return 0;

            int ii = 0;
            int byteSize = fUsersInfo.Length;
            int pckId = (int)fConstraint;

            fUsersBin.RunImmortal(xls, ref ii, ref byteSize, ref pckId, null, 0x3C, fUsersInfo.Length);

            return byteSize;
        }

        #endregion

        internal void PreventInput1()
        {
        }

        #region Editing
        /// <summary>
        /// Safe to call repeatedly: each child is added only when missing. The first three are
        /// placed at positions 0, 1 and 2 of the root's CommandCaches, and the CaptureNode is added
        /// through UnDeleteFolder.
        /// </summary>
        internal void TestForEach()
        {
            TDrawingContext se = new TDrawingContext(0, null, null, null, null, null, null, null, null, null);
            if (fUsersBin == null)
            {
                TDrawingRecordHeader header = new TDrawingRecordHeader();
                header.p8d5150f0528c41bbb32fc774b9c7c9d5 = 15;
                header.k01304e23202a4705a66b7b125da5a6d8 = 0xF000;
                header.d7b71a3f0a029401f9fb2edb9e37bfea5 = 0;
                fUsersBin = new TContainerRecord(header, fVariableImport, se, null);
                // ExtensionsOnly copies the header field that was just set to 0.
                fUsersBin.ExtensionsOnly = (int)header.d7b71a3f0a029401f9fb2edb9e37bfea5;
            }
            if (fUsersBin.GetListRoot<PropertyMethod>() == null)
            {
                PropertyMethod u0 = new PropertyMethod(fVariableImport, se, fUsersBin);
                fUsersBin.CommandCaches.Exactly(0, u0);
            }
            // Unlike the other checks, this one finds the picture store through the cache's
            // FIsAliased (ListBuffer), not GetListRoot.
            if (ListBuffer == null)
            {
                TDrawingRecordHeader header = new TDrawingRecordHeader();
                header.p8d5150f0528c41bbb32fc774b9c7c9d5 = 47;
                header.k01304e23202a4705a66b7b125da5a6d8 = 0xF001;
                header.d7b71a3f0a029401f9fb2edb9e37bfea5 = 0;
                TPictureStoreRecord d1 = new TPictureStoreRecord(header, fVariableImport, se, fUsersBin);
                d1.ExtensionsOnly = (int)header.d7b71a3f0a029401f9fb2edb9e37bfea5;
                fUsersBin.CommandCaches.Exactly(1, d1);
            }
            if (fUsersBin.GetListRoot<TShapeOptionsRecord>() == null)
            {
                TShapeOptionsRecord item = TShapeOptionsRecord.SetSpherical(fVariableImport, se, fUsersBin);
                fUsersBin.CommandCaches.Exactly(2, item);
            }
            if (fUsersBin.GetListRoot<CaptureNode>() == null)
            {
                CaptureNode item = new CaptureNode(fVariableImport, se, fUsersBin);
                fUsersBin.CommandCaches.UnDeleteFolder(item);
            }
        }
        #endregion

        #region Hooks
        /// <summary>
        /// Calls StartNew on the picture store when one exists; otherwise it does nothing.
        /// </summary>
        internal void BubbleClicked()
        {
            TPictureStoreRecord fu_n = ListBuffer;
            if (fu_n == null) return;

            fu_n.StartNew();
        }
        #endregion
    }
}
