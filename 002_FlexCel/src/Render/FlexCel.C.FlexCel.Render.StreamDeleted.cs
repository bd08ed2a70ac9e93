/*
 * Bundles a rich string, a flag, two doubles and a TAdaptativeFormats value; CaseClause keeps
 * lists of these records.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class StreamDeleted
    {
        internal TRichString ParentFactory;
        internal bool GroupFocus;
        internal double MandatorySize;
        internal double MimeMapping;
        internal TAdaptativeFormats Define;
        /// <summary>
        /// Each argument is stored as given, in order, with no checks.
        /// </summary>
        internal StreamDeleted(TRichString text, bool flag, double firstValue, double secondValue, TAdaptativeFormats formats)
        {
            this.ParentFactory = text;
            this.GroupFocus = flag;
            this.MandatorySize = firstValue;
            this.MimeMapping = secondValue;
            this.Define = formats;
        }
    }
}
