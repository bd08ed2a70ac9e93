/*
 * Groups the rendering state rebuilt for each subworkbook: most helpers are created fresh here,
 * while the sheet selector, font event and color come from the caller.
 */
using FlexCel.Core;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member
namespace FlexCel.Render
{
    #region TFChunkChaser
    /// <summary>
    /// Keeps a track of variables that need to be recreated for each subworkbook.
    /// </summary>
    internal class TFChunkChaser
    {
        internal BsonInt32 FieldMarshals;
        internal RepositoryStub Receiver;
        internal UnassignSeat BlendComboBox;
        internal XmlFormatter PUBLIC;
        internal DropTarget LineString;
        internal ContentTypes Version1MD5;
        internal TCssInformation Storey;
        internal TSheetSelector Repository;
        internal FlexCel.Core.IHtmlFontEvent CanBeReused;
        internal FlexCel.Core.TUIColor DateTimeNull;
        /// <summary>
        /// ReplyIndex and CustomId are left null by the constructor.
        /// </summary>
        internal CV_LVARFLAGS ReplyIndex;
        internal FakeView CustomId;
        
        public TFChunkChaser(TCssInformation ViewCache, TSheetSelector GuidId, FlexCel.Core.IHtmlFontEvent LogOnMode, FlexCel.Core.TUIColor SafeMode)
        {
            Repository = GuidId;
            FieldMarshals = new BsonInt32();
            Receiver = new RepositoryStub();
            BlendComboBox = new UnassignSeat();
            PUBLIC = new XmlFormatter();
            LineString = new DropTarget();
            CanBeReused = LogOnMode;
            // A null CSS object is replaced by a new empty one, so Storey is never null after
            // construction.
            if (ViewCache == null) Storey = new TCssInformation(null, null);
            else Storey = ViewCache;
#pragma warning disable 0612
            // Version1MD5 is not fresh: it is the StreamSettings cache of Storey, shared with
            // whoever holds that object; warning 612, use of an obsolete member, is silenced only
            // for this read.
            Version1MD5 = Storey.StreamSettings;
#pragma warning restore 0612
            DateTimeNull = SafeMode;
        }
    }
    #endregion
}
