/*
 * Holds a growable in-memory byte buffer: FullUrl exposes the MemoryStream itself and Assets
 * reports how many bytes it holds, which LeafUOct adds to the length it reports.
 */
using System;
using System.IO;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class ConfigA : IDisposable
    {
        private MemoryStream Data;
        internal ConfigA()
        {
            Data = new MemoryStream();
        }

        internal MemoryStream FullUrl
        {
            get { return Data; }
        }

        internal long Assets
        {
            get { return Data.Length; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Data.Close();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
