using System;
using System.IO;


namespace FlexCel.Pdf
{
    /// <summary>
    /// The data memory of this page.
    /// </summary>
    internal class ModelDto: IDisposable
    {
        private MemoryStream fData;


        internal ModelDto()
        {
            fData = new MemoryStream();
        }

        internal MemoryStream CellEditor
        {
            get
            {
                return fData;
            }
        }


        internal long Protected
        {
            get
            {
                return fData.Length;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Release any resource used by this object.
        /// </summary>
        public void Dispose()
        {
            fData.Close();
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
