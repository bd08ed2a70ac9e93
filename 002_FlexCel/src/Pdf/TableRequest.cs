/*
 * Writes a dictionary whose single DocMDP entry refers to the number passed in. Its own number is
 * reserved on the first AddGlobalValue call with a non-negative argument and reused on every later
 * call.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class TableRequest: BrowserFixture
    {
        /// <summary>
        /// Writes the permissions dictionary with its DocMDP entry.
        /// </summary>
        internal void DrawGradient(RefundStatus Writer, TokenRegistry Props, int DocMDPDict)
        {
            if (AddGlobalValue(Writer, Props, DocMDPDict) < 0) return;
            if (DocMDPDict < 0) return;

            ListItemData.ParseTo(Props, Writer, _DocMDPDictionary);

            BrowserFixture.ResumeTriggers(Writer);

            BrowserFixture.Grouping4(Writer, TPdfToken.DocMDPName, ListItemData.NestedArray(DocMDPDict));

            BrowserFixture.ApplyDefaults(Writer);

            ListItemData.GetNextBatch(Writer);
        }

        internal int AddGlobalValue(RefundStatus Writer, TokenRegistry Props, int DocMDPDict)
        {
            // A negative DocMDPDict means there is nothing to write: -1 is returned and no number
            // is reserved.
            if (DocMDPDict < 0) return -1;
            if (_DocMDPDictionary < 0) _DocMDPDictionary = Props.BindWhere();
            return _DocMDPDictionary;
        }

        private int _DocMDPDictionary = -1;
    }
}
