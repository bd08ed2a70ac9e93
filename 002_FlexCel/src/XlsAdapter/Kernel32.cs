/*
 * Wraps a byte buffer, eight bytes long unless one is passed in, and exposes fields that are read
 * and written through LabelMarker at offsets 0, 2 and 4.
 */
namespace FlexCel.XlsAdapter
{
	internal class Kernel32
	{
		private  byte[] ErrDist;

		/// <summary>
		/// Keeps the given array itself, so its length may differ from 8, and RollbackCalled
		/// reports that length.
		/// </summary>
		internal Kernel32(byte[] LanguageParser)
		{
			ErrDist = LanguageParser;
		}

		internal Kernel32()
		{
			ErrDist = new byte[8];
		}

		internal Kernel32(int ReadWriteProp, int JoinVariable, long MinifyOutput)
		{
			ErrDist = new byte[8];
			SendCallbacks = ReadWriteProp;
			IndexName = JoinVariable;
			TheBool1 = MinifyOutput;
		}

		internal byte[] WriteSymbols
		{
			get { return ErrDist; }
		}
		internal int SendCallbacks
		{
			get
			{
				return LabelMarker.PopulateStream(ErrDist, 0);
			}
			set
			{
				LabelMarker.OutlineType(ErrDist, 0, value);
			}
		}

		internal int IndexName
		{
			get
			{
				return LabelMarker.PopulateStream(ErrDist, 2);
			}
			set
			{
				LabelMarker.OutlineType(ErrDist, 2, value);
			}
		}

		internal long TheBool1
		{
			get
			{
				return LabelMarker.IdStrategyUsed(ErrDist, 4);
			}
			set
			{
				LabelMarker.GetMachineHash(ErrDist, 4, value);
			}
		}

		internal int RollbackCalled
		{
			get { return ErrDist.Length; }
		}
	}
}
