using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Writes the permissions dictionary (DocMDP) of a signed document.
    /// </summary>
    internal class FakeConsumer
    {
        private int PermsId = -1;

        /// <summary>
        /// Writes the permissions dictionary of a signed document.
        /// </summary>
        /// <param name="writer">Stream where the permissions will be written.</param>
        /// <param name="xref">Cross reference table.</param>
        /// <param name="signatureNumber">Object number of the signature. -1 if no signature exists.</param>
        internal void BindToObject(PdfStream writer, PdfWriter xref, int signatureNumber)
        {
            // Without a signature there is nothing to write, and RequestWrote then returns -1
            // without reserving an object number.
            if (RequestWrote(writer, xref, signatureNumber) < 0)
                return;

            if (signatureNumber < 0)
                return;

            ObjectWriter.BeginObj(xref, writer, PermsId);
            PdfDict.WriteStart(writer);
            PdfDict.WriteProp(writer, TPdfToken.DocMDPName, ObjectWriter.GetReference(signatureNumber));
            PdfDict.WriteEnd(writer);
            ObjectWriter.EndObj(writer);
        }

        /// <summary>
        /// Reserves the permissions object number the first time it is asked for, and returns that
        /// same number on every later call. This keeps the reference and the object itself in
        /// agreement. Returns -1 when signatureNumber is negative.
        /// </summary>
        internal int RequestWrote(PdfStream writer, PdfWriter xref, int signatureNumber)
        {			
			if (signatureNumber < 0)
				return -1;
			
			if (PermsId < 0)
				PermsId = xref.NextObj();
			
			return PermsId;						
        }
    }
}
