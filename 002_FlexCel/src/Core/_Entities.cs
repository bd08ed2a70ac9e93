/*
 * Owns a TUIFont and releases it on Dispose. The field is set to null after disposal, so a second
 * Dispose call does not dispose the font again.
 */
using System;

namespace FlexCel.Core
{
    internal class _Entities :IDisposable
    {
        internal TUIFont XmlAttribute;
        internal int UseModalUi;

        internal _Entities(TUIFont DeletedSize)
        {
            this.XmlAttribute = DeletedSize;
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool ContentVisible)
        {
            if (ContentVisible)
            {
                if (this.XmlAttribute != null) XmlAttribute.Dispose();
                this.XmlAttribute = null;
            }
        }

        #endregion
    }
}
