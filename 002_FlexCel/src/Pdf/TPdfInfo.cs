using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Writes the document information dictionary.
    /// </summary>
    internal class TPdfInfo
    {
		internal int ObjId = -1;

        /// <summary>
        /// Writes the document properties.
        /// </summary>
        /// <param name="writer">Stream where the properties will be written.</param>
        /// <param name="xref">Cross reference table.</param>
        /// <param name="properties">Document properties.</param>
        /// <param name="createDateTime">Creation date time of the file.</param>
        internal void Write(PdfStream writer, PdfWriter xref, TPdfProperties properties, DateTime createDateTime)
        {

            // The info dictionary gets a new object number, which is kept in ObjId so that
            // it can be referenced afterwards.
            ObjId = xref.NextObj();
            ObjectWriter.BeginObj(xref, writer, ObjId);
            PdfDict.WriteStart(writer);
            // Adobe does not like empty entries. It will complain the file is damaged.

            if (!string.IsNullOrEmpty(properties.Title))
            {
                PdfDict.ScanGetter(writer, TPdfToken.TitleName, properties.Title);
            }
            if (!string.IsNullOrEmpty(properties.Author))
            {
                PdfDict.ScanGetter(writer, TPdfToken.AuthorName, properties.Author);
            }
            if (!string.IsNullOrEmpty(properties.Subject))
            {
                PdfDict.ScanGetter(writer, TPdfToken.SubjectName, properties.Subject);
            }
            if (!string.IsNullOrEmpty(properties.Keywords))
            {
                PdfDict.ScanGetter(writer, TPdfToken.KeywordsName, properties.Keywords);
            }
            if (!string.IsNullOrEmpty(properties.Creator))
            {
                PdfDict.ScanGetter(writer, TPdfToken.CreatorName, properties.Creator);
            }

            // The producer entry is the producer token followed by the FlexCel assembly version.
            string producer = TPdfInfo.GetProducer();
            if (!string.IsNullOrEmpty(producer))
            {
                PdfDict.ScanGetter(writer, TPdfToken.ProducerName, producer);
            }
            // The creation date is always written, even when every text entry is empty.
            PdfDict.WriteProp(writer, TPdfToken.CreationDateName, WriteHtml.DeleteIndices(createDateTime));

            PdfDict.WriteEnd(writer);
            
            ObjectWriter.EndObj(writer);
        }
        
        public static string GetProducer()
        {
            string producer = TPdfTokens.GetString(TPdfToken.Producer);
            producer += FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().GetName().Version.ToString();
            return producer;
        }
    }
}
