/*
 * Exposes a record of three unsigned 32-bit values at offsets 0, 4 and 8 of TheMimetypes, and only
 * the first of them can be written. The copy, link removal, link resolution and ReadBig overrides
 * each raise a not-implemented error instead of doing the work. Objects of this type can therefore
 * carry and expose their record data but can't take part in those operations.
 */
namespace FlexCel.XlsAdapter
{
    internal class OAuthViewModel : AsyncAction
    {
        public OAuthViewModel(RopeTextReader NextTo, GlowData AuditMessage, MongoMessage ModificationId, LinearClamped BuildDocumentReferences)
            : base(NextTo, AuditMessage, ModificationId, BuildDocumentReferences)
        {
        }

        #region Record items
        /// <summary>
        /// TheCookie is the only writable field. FlushTimeout and ImportPaths are read-only views
        /// of offsets 4 and 8.
        /// </summary>
        internal long TheCookie { get => FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 0); set => FlexCel.Core.ByteArrayOps.SetUInt32(TheMimetypes, 0, value); }
        internal long FlushTimeout => FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 4);
        internal long ImportPaths => FlexCel.Core.ByteArrayOps.GetUInt32(TheMimetypes, 8);
        #endregion

        #region overrides
        protected override MvxBindingMode Interrupt(int Extra1, int Extra2, MongoMessage Queries, GlowData RelocOffset, CreateBug AdaptationCheckDone)
        {
            XlsMessages.ThrowException(XlsErr.ErrNotImplemented, "Align Rule");
            return null;
        }

        internal override bool ConnectSslTo(FindAllCommand IsStatic)
        {
            XlsMessages.ThrowException(XlsErr.ErrNotImplemented, "Align Rule");
            return false;
        }

        internal override void CreateProfile()
        {
            XlsMessages.ThrowException(XlsErr.ErrNotImplemented, "Align Rule");
        }

        internal override void ReadBig(int NewPaths, int Graph, CreateBug DataTypes)
        {
            XlsMessages.ThrowException(XlsErr.ErrNotImplemented, "Align Rule");
        }
        #endregion
    }
}
