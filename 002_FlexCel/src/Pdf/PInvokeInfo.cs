using System;
using System.Globalization;
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// Represents a graphic state with transparency and an optional soft mask.
    /// </summary>
    internal sealed class PInvokeInfo: IComparable
    {
        #region Variables
        /// <summary>
        /// Index used to build the resource name of this graphic state.
        /// </summary>
        private readonly int RootDirectory;
        /// <summary>
        /// Alpha value, from 0 to 255.
        /// </summary>
        private readonly int Continuation;
        /// <summary>
        /// Object id of this graphic state in the document.
        /// </summary>
        private int ObjectTypes;
        /// <summary>
        /// Data for the soft mask.
        /// </summary>
        private readonly CodeWScope WatchSlowMsg;
        /// <summary>
        /// Key under which the alpha value is written.
        /// </summary>
        private readonly TPdfToken NodePool;
        /// <summary>
        /// Object id of the soft mask in the document.
        /// </summary>
        private int InternalTcp;
        /// <summary>
        /// Bounding box of the soft mask.
        /// </summary>
        private readonly string LazyStorage;
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new graphic state.
        /// </summary>
        /// <param name="rootDirectory">Index used to build the resource name.</param>
        /// <param name="id">Alpha value, from 0 to 255.</param>
        /// <param name="version">Key under which the alpha value is written.</param>
        /// <param name="params">Data for the soft mask.</param>
        /// <param name="bBox">Bounding box of the soft mask.</param>
        public PInvokeInfo(int rootDirectory, int id, TPdfToken version, CodeWScope @params, string bBox)
        {
            RootDirectory = rootDirectory;
            Continuation = id;
            NodePool = version;
            WatchSlowMsg = @params;
            LazyStorage = bBox;
        }

        /// <summary>
        /// Writes the command that selects this graphic state.
        /// </summary>
        /// <param name="manipulator">Stream where the command is written.</param>
        public void TestArrayEmpty(RoundingMode manipulator)
        {
            DoublePoint.IsCorrupt(manipulator, Resident + " " + MisfireJob.GenerateETag(TPdfToken.Commandgs));
        }

        /// <summary>
        /// Writes the resource entry for this graphic state.
        /// </summary>
        public void GetSPPRounds(RoundingMode buff, SegmentMatch pdfDoc)
        {
            DoublePoint.TestPushTwice(buff, Resident + " ");
            // The object id is reserved on first use only, so the resource entry and the object
            // written later by TestDivRem share the same id.
            if (ObjectTypes <= 0) ObjectTypes = pdfDoc.SetEnv();
            DomRegion.CheckError(buff, ObjectTypes);
        }

        /// <summary>
        /// Gets the name of this graphic state to write a resource with that name.
        /// </summary>
        public string Resident { get { return MisfireJob.GenerateETag(TPdfToken.GStatePrefix) + RootDirectory.ToString(CultureInfo.InvariantCulture); } }

        /// <summary>
        /// Writes the state of a group with soft masks if needed.
        /// </summary>
        /// <param name="buff">Stream where the object is written.</param>
        /// <param name="pdfDoc">Document that holds the object.</param>
        public void TestDivRem(RoundingMode buff, SegmentMatch pdfDoc)
        {
            // This writes under the id reserved in GetSPPRounds, so GetSPPRounds must run first;
            // otherwise ObjectTypes is still 0.
            DomRegion.InsertLayer(pdfDoc, buff, ObjectTypes);

            MyBinaryWriter.RemapToken(buff);
            MyBinaryWriter.AwaitInForEach(buff, TPdfToken.TypeName, TPdfToken.ExtGStateName);

            // The alpha is stored as 0 to 255 and written as a fraction, so 128 becomes about
            // 0.502 and 255 becomes 1.
            MyBinaryWriter.AppendHeader(buff, NodePool, SomeEndpoint.ArglistCall(Continuation / 255.0));
            if(WatchSlowMsg.ClassPattern != null)
            {
                // The mask id is reserved here, inside the graphic state dictionary, because the
                // /G entry below must refer to it before the form itself is written.
                InternalTcp = pdfDoc.SetEnv();

                DoublePoint.IsCorrupt(buff, MisfireJob.GenerateETag(TPdfToken.SMaskName));
                MyBinaryWriter.RemapToken(buff);
                MyBinaryWriter.AwaitInForEach(buff, TPdfToken.TypeName, TPdfToken.MaskName);
                MyBinaryWriter.AwaitInForEach(buff, TPdfToken.SName, TPdfToken.LuminosityName);
                DoublePoint.TestPushTwice(buff, MisfireJob.GenerateETag(TPdfToken.GName) + " ");

                DomRegion.CheckError(buff, InternalTcp);
                MyBinaryWriter.PerformRight(buff);
            }

            MyBinaryWriter.PerformRight(buff);
            DomRegion.AddLocal(buff);
            
            // The mask form is written only after the graphic state object is closed, since
            // objects cannot nest; ReadOperand uses InternalTcp, which is only set in the branch
            // above.
            if(WatchSlowMsg.ClassPattern != null)
                ReadOperand(buff, pdfDoc);
        }

        /// <summary>
        /// Makes a softmask form of the content.
        /// </summary>
        /// <param name="buff">Used to write the value of the mask.</param>
        /// <param name="pdfDoc">Needed to write resources.</param>
        public void ReadOperand(RoundingMode buff, SegmentMatch pdfDoc)
        {
            DomRegion.InsertLayer(pdfDoc, buff, InternalTcp);
            MyBinaryWriter.RemapToken(buff);
            // The length is taken from the string length of the mask content, which equals its
            // byte count only while that content is single-byte text.
            MyBinaryWriter.CanBeVolatile(buff, TPdfToken.LengthName, WatchSlowMsg.ClassPattern.Length);
            MyBinaryWriter.AwaitInForEach(buff, TPdfToken.TypeName, TPdfToken.XObjectName);
            MyBinaryWriter.AwaitInForEach(buff, TPdfToken.SubtypeName, TPdfToken.FormName);
            MyBinaryWriter.AppendHeader(buff, TPdfToken.BBoxName, LazyStorage);
            DoublePoint.IsCorrupt(buff, MisfireJob.GenerateETag(TPdfToken.GroupName));
            MyBinaryWriter.RemapToken(buff);
            MyBinaryWriter.AwaitInForEach(buff, TPdfToken.CSName, TPdfToken.DeviceGrayName);
            MyBinaryWriter.AwaitInForEach(buff, TPdfToken.SName, TPdfToken.TransparencyName);
            MyBinaryWriter.PerformRight(buff);
            // The resources entry is optional; when no callback is given, the form has no resource
            // dictionary.
            if (WatchSlowMsg.EpochPosition != null)
            {
                DoublePoint.IsCorrupt(buff, MisfireJob.GenerateETag(TPdfToken.ResourcesName));
                MyBinaryWriter.RemapToken(buff);
                DoublePoint.TestPushTwice(buff, WatchSlowMsg.EpochPosition(buff, pdfDoc));
                MyBinaryWriter.PerformRight(buff);
            }
            MyBinaryWriter.PerformRight(buff);

            SearchDetails.NewBrowser(buff);
            DoublePoint.TestPushTwice(buff, WatchSlowMsg.ClassPattern);
            SearchDetails.ReadInto(buff);
            DomRegion.AddLocal(buff);
        }
        #endregion

        #region IComparable Members
        /// <summary>
        /// Compares this graphic state with another.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>A signed number indicating the relative values of this instance and obj.
        /// Less than 0 if this instance is less than obj, 0 if they are equal and greater than 0 if this instance is greater than obj.</returns>
        public int CompareTo(object obj)
        {
            // Any object that is not a PInvokeInfo sorts before this one.
            PInvokeInfo state = obj as PInvokeInfo;
            if (state == null)
                return -1;

            // The order is alpha, then key, then mask content, then the bounding box; RootDirectory
            // takes no part, so states differing only in it compare as equal.
            int res = Continuation.CompareTo(state.Continuation);
            if (res != 0)
                return res;

            res = NodePool.CompareTo(state.NodePool);
            if (res != 0)
                return res;

            res = String.Compare(WatchSlowMsg.ClassPattern, state.WatchSlowMsg.ClassPattern, StringComparison.Ordinal);
            if (res != 0)
                return res;
            res = String.Compare(LazyStorage, state.LazyStorage, StringComparison.Ordinal);
            if (res != 0)
                return res;

            return 0;
        }
        #endregion //IComparable Members
    }
}
