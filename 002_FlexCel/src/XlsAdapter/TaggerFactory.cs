/*
 * Holds a font list whose outward indices skip 4: stored position i is reported as i below 4 and
 * i+1 otherwise, and outward index 4 reads back as the first font. A lazily built dictionary maps
 * fonts to outward indices so AddFont can reuse an equal font instead of appending. The override
 * hooks patch or discard that cache, and Process32Next drops it so the next AddFont rebuilds it.
 */
#region Using directives
using System.Collections.Generic;
using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
    internal class TaggerFactory : NetworkTarget<SystemMetadata>, IFlexCelFontList
    {
        /// <summary>
        /// Null means not built yet; only fonts whose PssymStream flag is set are entered.
        /// </summary>
        private Dictionary<SystemMetadata, int> PROTECTED;

        public void GetPluralizer()
        {
            PROTECTED = new Dictionary<SystemMetadata, int>();
            // Walking backwards lets the lowest position win when equal fonts appear more than
            // once.
            for (int i = NumberUpdated - 1; i >= 0; i--)
            {
                if (this[i].PssymStream)
                PROTECTED[this[i]] = i < 4 ? i : i + 1;
            }
        }

        #region IFlexCelFontList Members
        public int FontCount
        {
            get { return NumberUpdated; }
        }

        public int AddFont(TFlxFont PagePos)
        {
            int position;

            SystemMetadata a = new SystemMetadata(PagePos);

            if (PROTECTED == null) GetPluralizer();
            if (PROTECTED.TryGetValue(a, out position)) return position;

            position = FontCount;
            FindLoops(a);
            // Example: with 6 fonts stored, the new one sits at position 6 and is reported as 7.
            return position < 4? position: position + 1;
        }

        internal override void IsNextToMargin(SystemMetadata ArrowToken, int Easting)
        {
            if (PROTECTED == null) return;
            if (!ArrowToken.PssymStream) return;
            int next = Easting < 4? Easting:  Easting + 1;
            int old;
            // An entry already at the same or a lower index is kept, so the cache keeps pointing
            // at the first copy.
            if (PROTECTED.TryGetValue(ArrowToken, out old) && old <= next) return;
            PROTECTED[ArrowToken] = next;
        }

        internal override void UpdateLevels(SystemMetadata ServicePath, int CurrentHealth)
        {
            if (PROTECTED == null) return;
            if (!ServicePath.PssymStream) return;
            int next;
            if (!PROTECTED.TryGetValue(ServicePath, out next)) return;
            int actual = CurrentHealth < 4 ? CurrentHealth : CurrentHealth + 1;
            // The cache is thrown away only when its index for this font is this exact position,
            // and it is rebuilt on the next AddFont.
            if (next != actual) return;
            PROTECTED = null;
        }

        internal int ConvertIndexer(SystemMetadata Renderers)
        {
            FindLoops(Renderers);
            int position = FontCount - 1;
            return position < 4 ? position : position + 1;
        }

        public TFlxFont GetFont(int NextInChain)
        {
            if (FontCount == 0) return new TFlxFont();

            if (NextInChain == 4) NextInChain = 0;
            // Example: outward 6 becomes stored 5; out-of-range values fall back to the first
            // font.
            if (NextInChain > 4) NextInChain--;
            if (NextInChain < 0 || NextInChain >= FontCount) NextInChain = 0;

            return this[NextInChain].OnNormalize();
        }

        public SystemMetadata SimpleUri(int WithException)
        {
            if (WithException == 4) WithException = 0;
            if (WithException > 4) WithException--;
            if (WithException < 0 || WithException >= FontCount) WithException = 0;

            return this[WithException];
        }

        public void FillDictionary(int Venues, TFlxFont ActiveDocument)
        {
            if (Venues == 4) return;
            if (Venues > 4) Venues--;
            if (Venues < 0 || Venues >= FontCount) return;
            this[Venues] = new SystemMetadata(ActiveDocument, this[Venues].PssymStream);
        }
        #endregion

        internal void CloneStream(TaggerFactory BeginRegexType)
        {
            if (BeginRegexType.NumberUpdated > 0) this[0] = BeginRegexType[0];
            for (int i = 1; i < BeginRegexType.NumberUpdated; i++)
            {
                SystemMetadata NewFont = BeginRegexType[i];
                FindLoops(NewFont);
            }
        }

        internal void Process32Next()
        {
            PROTECTED = null;
        }
    }
}
