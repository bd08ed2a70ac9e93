using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Writes the permissions dictionary (DocMDP) of a signed document.
    /// </summary>
    internal class TPdfPerms
    {
        private int FObjId = -1;

        /// <summary>
        /// Writes the permissions dictionary of a signed document.
        /// </summary>
        /// <param name="writer">Stream where the permissions will be written.</param>
        /// <param name="xref">Cross reference table.</param>
        /// <param name="signatureNumber">Object number of the signature. -1 if no signature exists.</param>
        internal void Write(PdfStream writer, PdfWriter xref, int signatureNumber)
        {
            // Without a signature there is nothing to write, and GetObjId then returns -1
            // without reserving an object number.
            if (GetObjId(writer, xref, signatureNumber) < 0)
                return;

            if (signatureNumber < 0)
                return;

            ObjectWriter.BeginObj(xref, writer, FObjId);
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
        internal int GetObjId(PdfStream writer, PdfWriter xref, int signatureNumber)
        {			
			if (signatureNumber < 0)
				return -1;
			
			if (FObjId < 0)
				FObjId = xref.NextObj();
			
			return FObjId;						
        }
    }
}
