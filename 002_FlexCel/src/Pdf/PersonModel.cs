/*
 * Writes PDF bytes to a stream, optionally through a signer and an optional byte transformer. When
 * a signature is given, the constructor demands a signer factory, creates a signer, and wraps the
 * stream in LeafNestTypeEx. Every write first flushes a pending end-text marker if TypeArguments
 * is set. Rulers switches between writing straight to the stream and passing bytes through a
 * PersonForXml instance that also targets that stream. The signing members reach the wrapper or
 * the signer and only work when a signature was supplied.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using FlexCel.Core;
using System.Text;
#pragma warning restore 1591
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class PersonModel : IDisposable
    {
        private Stream InlineType;
        private LeafNestTypeEx StartDate;
        /// <summary>
        /// A pending flag. When set, the next GetMode or ConvertToLong writes BlockBlob ahead of
        /// any data and then clears the flag.
        /// </summary>
        internal bool TypeArguments;
        private bool ProgramStart;
        private PersonForXml Transient;
        private readonly byte[] BlockBlob;
        private readonly TPdfSignature DefaultContext;
        private readonly TPdfSigner FakeDnsDescr;

        internal PersonModel(Stream LineNumbers, TPdfSignature ListItemValue)
        {
            // Holds the bytes of the end-text token plus the FHasEH suffix, encoded once per
            // writer.
            BlockBlob = SomeSettings.CreateOnly.GetBytes(OrderStatus.CheckIt(TPdfToken.CommandEndText) + OrderStatus.FHasEH);
            DefaultContext = ListItemValue;
            if (DefaultContext != null)
            {
                if (DefaultContext.SignerFactory != null)
                {
                    FakeDnsDescr = DefaultContext.SignerFactory.CreateSigner();
                }
                else
                {
                    // Without a factory no signer exists, so when this call returns, the stream
                    // below is used unwrapped.
                    PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
                }
            }

            if (FakeDnsDescr == null)
            {
                InlineType = LineNumbers;
            }
            else
            {
                InlineType = new LeafNestTypeEx(LineNumbers, FakeDnsDescr);
            }
            
            // Stays null for unsigned output, because the plain stream is not a LeafNestTypeEx.
            StartDate = InlineType as LeafNestTypeEx;
        }

        public bool ByteArray
        {
            get { return DefaultContext != null; }
        }
        public bool Rulers
        {
            get { return ProgramStart; }
            set
            {
                // Only a real change of state acts. Switching on reuses or creates the transformer
                // and calls TryReadNext, and switching off hands InlineType to IsSymbolFont. The
                // flag is stored after these calls, so an exception leaves the old mode in place.
                if (value && !ProgramStart)
                {
                    if (Transient == null) Transient = new PersonForXml();
                    
                    Transient.TryReadNext();
                }
                else if (!value && ProgramStart)
                {
                    if (Transient != null)
                    {
                        Transient.IsSymbolFont(InlineType);
                    }
                }
                ProgramStart = value;
            }
        }

     
        /// <summary>
        /// Runs the bytes through a separate transformer into memory, so it does not touch any
        /// writer's state.
        /// </summary>
        public static byte[] GetSessionID(byte[] Forename)
        {
            using (PersonForXml Reader = new PersonForXml())
            using (MemoryStream result = new MemoryStream())
            {
                Reader.Answer(Forename, 0, result);
                return result.ToArray();
            }
        }

        public void GetMode()
        {
            // Flushes only the pending marker and writes no payload. The route it takes depends on
            // Rulers.
            if (ProgramStart)
            {
                if (TypeArguments)
                {
                    Transient.AddRectangle(BlockBlob, 0, InlineType);
                    TypeArguments = false;
                }
            }
            else
            {
                if (TypeArguments)
                {
                    InlineType.Write(BlockBlob, 0, BlockBlob.Length);
                    TypeArguments = false;
                }
            }
        }

        public void ConvertToLong(byte[] EndColumn)
        {
            if (ProgramStart)
            {
                if (TypeArguments)
                {
                    Transient.AddRectangle(BlockBlob, 0, InlineType);
                    TypeArguments = false;
                }
                Transient.AddRectangle(EndColumn, 0, InlineType);
            }
            else
            {
                if (TypeArguments)
                {
                    InlineType.Write(BlockBlob, 0, BlockBlob.Length);
                    TypeArguments = false;
                }
                InlineType.Write(EndColumn, 0, EndColumn.Length);
            }
        }

        public long Average
        {
            get { return InlineType.Length; }
        }

        public long BaseString
        {
            get { return InlineType.Position; }
        }

        /// <summary>
        /// SharedSet, UpdateRotation and RemoveInstance go through StartDate, so they throw
        /// NullReferenceException on unsigned output.
        /// </summary>
        public long SharedSet
        {
            get { return StartDate.GetSnapshot; }
        }
        public void UpdateRotation(int IsShuttingDown)
        {
            StartDate.UnwrapPing(IsShuttingDown);
        }

        public void RemoveInstance(byte[] Interceptor, int CurrentHeader)
        {
            StartDate.TestForeignKey(Interceptor, CurrentHeader);
        }

        internal int IsPrimitive()
        {
            // Also valid only when a signer was created, since FakeDnsDescr is null otherwise.
            return FakeDnsDescr.EstimateLength();
        }

        /// <summary>
        /// Closes and releases all resources used by this <see cref="PersonModel"/>
        /// </summary>
        public void Dispose()
        {
            if (FakeDnsDescr != null) FakeDnsDescr.Dispose();
            if (Transient != null) Transient.Dispose();
            // Only the signing wrapper is closed here. An unsigned writer leaves the caller's
            // stream open.
            if (StartDate != null) StartDate.Close();
            GC.SuppressFinalize(this);
        }
    }
}
