/*
 * Record holding an int read at offset 14 and a uint at offset 16. Static helpers keep a running
 * table-driven checksum and write record 2172. Every reader and cloner override from
 * TheBuildMethod throws an internal error, so instances are only built from input bytes and never
 * re-serialized through the base path.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	class BarDto : TheBuildMethod
	{
        internal uint OutputValues;
        internal int IncludeLinks;

        public BarDto(byte[] Input)
        {
            IncludeLinks = FlexCel.Core.ChildDto.GetAndSet(Input, 14);
            OutputValues = (uint)FlexCel.Core.ChildDto.TestCredential(Input, 16); 
        }

        #region Implementation
        /// <summary>
        /// The table is built once, when the type is first used, and shared by every IsInPartial
        /// call.
        /// </summary>
        private static readonly uint[] ShortInlineArg = ToColorBgra();
        /// <summary>
        /// For each byte, the top byte of the running value is XORed with the input byte to pick a
        /// table entry. The value is then shifted left 8 and that entry is XORed in. Example: with
        /// 0x01000000 and byte 0x01 the index is 0, the shift gives 0, and table[0] is 0.
        /// </summary>
        internal static void IsInPartial(byte[] SignUpCommand, ref uint SpaRoom1)
        {
            foreach (byte FetchOne in SignUpCommand)
            {
                uint TmpIdx = SpaRoom1;
                TmpIdx >>= 24;
                TmpIdx ^= FetchOne;
                SpaRoom1 <<= 8;
                SpaRoom1 ^= ShortInlineArg[TmpIdx];
            }
        }

        internal static void DoResolveBase(JReMatcher NotOwner, int CurMVar, uint FMatchers)
        {			
			// The declared size is 8*2+4 = 20: a 2-byte id, 12 zero bytes, a 2-byte CurMVar and
			// the 4-byte FMatchers written below.
			NotOwner.DeserializeId(2172, 8 * 2 + 4);


			NotOwner.TestSQLite10(2172);
            NotOwner.GenericMethod(new byte[6 * 2], 12);



            NotOwner.TestSQLite10((ushort)CurMVar);

            NotOwner.EmitEpilogue(FMatchers);
        }

        /// <summary>
        /// Each of the 256 entries places its index in the top byte and runs 8 shift rounds, XORing
        /// 0xaf whenever the top bit was set. Only the low 16 bits are kept, so index 0 stays 0.
        /// </summary>
        private static uint[] ToColorBgra()
        {
            uint[] TmpSort = new uint[0x0100];
            for (uint idx = 0; idx < TmpSort.Length; idx++)
            {
                uint VarCount = idx;
                VarCount <<= 24;
                for (int II = 0; II < 8; II++)
                {
                    if ((VarCount & 0x80000000) != 0)
                    {
                        VarCount <<= 1;
                        VarCount ^= 0xaf;
                    }
                    else
                    {
                        VarCount <<= 1;
                    }
                }
                TmpSort[idx] = VarCount & 0xffff;
            }
            return TmpSort;
        }
        #endregion

        #region Abstracts

        protected override TheBuildMethod TestEditRed(FakePolicy3 RoutePattern)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			// Unreachable after the throw; it only satisfies the return type.
			return null;
		}

        internal override void FindTool(JReMatcher OpenFailed, CompletionData IsUnmanaged, int WriterList)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

        internal override int GetIntProperty()
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}

        internal override int HistCount()
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}

        internal override int RawValues
        {
            get
            {
				FlxMessages.ThrowException(FlxErr.ErrInternal);
				return -1;
			}
		}
	}
	#endregion
}
