/*
 * Holds one set of header or footer rendering options: a position, two strings, a flag and an
 * image format, all fixed by the constructor.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class Input1
    {
        internal THeaderAndFooterPos Redundancies;
        internal string Separator;
        internal string Darken;
        internal bool Coarseness;
        internal THtmlImageFormat AllowNull;

        /// <summary>
        /// The last argument fills Darken and the second fills Separator, which is not the order
        /// the fields are declared in.
        /// </summary>
        internal Input1(THeaderAndFooterPos AppGuid, string IntoKeyword, bool JobStoreType, 
            THtmlImageFormat Threshold, string UserErrorIcon)
        {
            Redundancies = AppGuid;
            Separator = IntoKeyword;
            Coarseness = JobStoreType;
            AllowNull = Threshold;
            Darken = UserErrorIcon;
        }
    }
}
