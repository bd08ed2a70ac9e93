/*
 * Holds the table of entries the walkers index into. ArrayForeach preallocates PowerSetting
 * objects so lookups never see null, and CodeValue2 is 0 until then, which callers use as the
 * bound before indexing. Each PowerSetting carries the flags passed to its handlers, an ordered
 * handler array, and LoadConfig, which is true only when asked and ActualMailSent is 8.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ArrayForeach
    {
        private PowerSetting[] Instruction;
        public void GetThreeArgs(int Thumbsup)
        {
            Instruction = new PowerSetting[Thumbsup];
            for (int i = 0; i < Thumbsup; i++)
            {
                Instruction[i] = new PowerSetting();
            }
        }

        public int CodeValue2
        {
            get
            {
                if (Instruction == null) return 0;
                return Instruction.Length;
            }
        }

        public PowerSetting this[int Wanted]
        {
            get
            {
                return Instruction[Wanted];
            }
        }
    }
    internal class PowerSetting
    {
        internal ushort ActualMailSent;
        internal ushort IsSending;
        internal ActivityBase[] DarkGoldenrod;

        public void PersistNull(int MatchLength)
        {
            DarkGoldenrod = new ActivityBase[MatchLength];
        }

        public void FindFiles(int IsEmail, ActivityBase ParsedName)
        {
            DarkGoldenrod[IsEmail] = ParsedName;
        }

        public bool LoadConfig(bool Readers)
        {
            return Readers && ActualMailSent == 8;
        }
    }
}
