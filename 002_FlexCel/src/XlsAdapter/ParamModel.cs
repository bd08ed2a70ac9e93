/*
 * Marks which indices of a fixed-size range are in use and collects the indices that GetIndent
 * flags. The constructor sizes the bit array and pre-marks up to three indices taken from a
 * CSDemo. GetIndent then claims indices one at a time, and WriteDOSHeader returns the collected
 * set, or null when nothing was flagged.
 */
using System;

namespace FlexCel.XlsAdapter

{
    
    internal class ParamModel

    {
        private System.Collections.BitArray Lookup;
        private System.Collections.Generic.HashSet<int> LastPaletteDir;
        
        public ParamModel(int ADouble, CSDemo TimeDelta)
        {
            LastPaletteDir = new System.Collections.Generic.HashSet<int>();
            Lookup = new System.Collections.BitArray(ADouble);

            if (TimeDelta != null)
            {
                // InlineCssFiles is marked even when it is 0, while the other two are marked only
                // when positive.
                Lookup[(int)TimeDelta.InlineCssFiles] = true;

                if ((int)TimeDelta.FullNameCache > 0) Lookup[(int)TimeDelta.FullNameCache] = true;
                if ((int)TimeDelta.DataSource > 0) Lookup[(int)TimeDelta.DataSource] = true;
            }
        }

        public bool this[int Projections]
        {
            get { return Lookup[Projections]; }
            set { Lookup[Projections] = value; }
        }

        public int MyName
        {
            get { return Lookup.Length; }
        }

        internal void GetIndent(uint TheCookie, int CurrentBlock)
        {
            // A uint above int.MaxValue turns negative here and is ignored.
            int Index = (int)TheCookie;
            if (Index >= 0)
            {
                // Example with CurrentBlock 5: index 4 is always added to the set. Index 3 is
                // claimed on the first call, and a second call adds 4 to the set because bit 3 is
                // already taken. Indices past the end of the bit array also add CurrentBlock - 1.
                if (Index == CurrentBlock - 1)
                {
                    LastPaletteDir.Add(Index);
                }

                if (Index < Lookup.Length && !Lookup[Index])
                {
                    Lookup[Index] = true;
                }
                else
                {
                    LastPaletteDir.Add(CurrentBlock - 1);
                }
            }
        }

        internal System.Collections.Generic.HashSet<int> WriteDOSHeader()
        {
            if (LastPaletteDir.Count == 0) return null;
            return LastPaletteDir;
        }
    }
}
