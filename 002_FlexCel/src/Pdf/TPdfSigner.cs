using System;
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// An abstract class to sign a pdf document.
    /// </summary>
    public abstract class TPdfSigner: IDisposable
    {
        /// <summary>
        /// Writes bytes to be taken into account when the signature is calculated.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public abstract void Write(byte[] buffer, int offset, int count);
        /// <summary>
        /// Returns the signature.
        /// </summary>
        public abstract byte[] GetSignature();
        /// <summary>
        /// Returns the estimated length of the signature.
        /// </summary>
        /// <returns></returns>
        public abstract int EstimateLength();

        /// <summary>
        /// Releases all resources used by this <see cref="T:FlexCel.Pdf.TPdfSigner"/>.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: derived classes release resources only in Dispose(bool),
            // and this call runs it with managed cleanup enabled.
            Dispose(true);
            GC.SuppressFinalize(this); //Dispose has been called, so our finalizer doesn't need to run.
        }
        /// <summary>
        /// Releases all resources used by this <see cref="T:FlexCel.Pdf.TPdfSigner"/>.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        ///<summary>
        /// Releases unmanaged resources and performs other cleanup operations before the <see cref="T:FlexCel.Pdf.TPdfSigner"/> is reclaimed by garbage collection.
        /// </summary> 
        ~TPdfSigner()
        {
            // Called from the finalizer, so only unmanaged resources may be touched; other managed
            // objects may already be finalized.
            Dispose(false);
        }
    }

    /// <summary>
    /// An abstract class to create TPdfSigner instances.
    /// </summary>
    public abstract class TPdfSignerFactory
    {
        /// <summary>
        /// Creates a new signer to be used for signing a pdf document.
        /// </summary>
        /// <returns>A new signer object.</returns>
        public abstract TPdfSigner CreateSigner();

        /// <summary>
        /// The SubFilter property for the signature.
        /// </summary>
        public virtual TPdfSignatureSubFilter SubFilter { get { return TPdfSignatureSubFilter.AdbePkcs7Detached; } }
    }
}
