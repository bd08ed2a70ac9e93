/*
 * DtoObject pairs an IntConstant with an image format. MyTable wraps a TUIImage and disposes it on
 * Dispose only when it was constructed with ownsImage set to true.
 */
using System;

namespace FlexCel.Render
{
    internal class DtoObject
    {
        internal IntConstant LastResponse;
        internal THtmlImageFormat ValidTypes;

        internal DtoObject(IntConstant value, THtmlImageFormat imageFormat)
        {
            LastResponse = value;
            ValidTypes = imageFormat;
        }
    }

    internal class MyTable:IDisposable
    {
        #region Variables
    
        private bool OwnsImage;
        internal FlexCel.Core.TUIImage VariableRole;
        #endregion

        internal MyTable(FlexCel.Core.TUIImage image, bool ownsImage)
        {
            VariableRole = image;
            OwnsImage = ownsImage;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (OwnsImage && VariableRole != null) VariableRole.Dispose();
            // Clearing the reference makes a second Dispose call do nothing, because the null
            // check then skips disposal.
            VariableRole = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
