/*
 * Holds plain data for the PDF writer. CopyInput keeps a fixed row value, an OAuthControl and an
 * EffectsActions, creates its own KayakRegistry and starts two counters at -1. OAuthControl keeps
 * an index together with paper dimensions.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class CopyInput
    {
        internal int TxtUsername = -1;
        internal int NotSpecified = -1;

        internal OAuthControl CacheResolver;
        internal EffectsActions UsedNonces;
        internal KayakRegistry FakePosition;
        /// <summary>
        /// Set once in the constructor and exposed read-only through Row.
        /// </summary>
        private readonly int PriorityField;

        internal CopyInput(int wordIndex, OAuthControl gettingCheckBox, EffectsActions optimizedInterleavingDictionary)
        {

            PriorityField = wordIndex;
            CacheResolver = gettingCheckBox;
            UsedNonces = optimizedInterleavingDictionary;
            FakePosition = new KayakRegistry();
        }

        internal int Row
        {
            get { return PriorityField; }
        }
    }

    internal class OAuthControl
    {
        internal int ColumnExtract;
        internal TPaperDimensions MetaWriteRoles;

        internal OAuthControl(int index, TPaperDimensions paperSize)
        {
            ColumnExtract = index;
            MetaWriteRoles = paperSize;
        }
    }
}
