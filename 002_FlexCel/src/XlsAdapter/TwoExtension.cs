/*
 * Maps integer keys to integer values. Adding an existing key throws, reading a missing key raises
 * the invalid-file error, and the indexer setter adds or overwrites. EmptyLine lowers every value
 * above a threshold by one.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class TwoExtension
    {
		#region Privates
		private readonly Dictionary<int, int> BitwiseOrRole;
		#endregion

		#region Constructors
		internal TwoExtension()
		{
			BitwiseOrRole = new Dictionary<int, int>();
		}
        #endregion

		#region Internals
		internal void ResolveIn(int ADouble, int Confirm)
		{
			// Dictionary.Add throws ArgumentException when ADouble is already a key.
			BitwiseOrRole.Add(ADouble, Confirm);
		}

		internal int this [int IconSize]
		{
			get
			{
				int Result;
				if (!BitwiseOrRole.TryGetValue(IconSize, out Result)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				return Result;
			}
			set
			{
				BitwiseOrRole[IconSize] = value;
			}
		}

		internal Dictionary<int, int>.KeyCollection MarshalInfo
		{
			get
			{
				return BitwiseOrRole.Keys;
			}
		}

		internal void EmptyLine(int Mscorlib)
		{
			// The loop enumerates a copy of the keys, so it never depends on the dictionary that
			// the loop body changes. Example: with {1:3, 2:5}, EmptyLine(3) gives {1:3, 2:4}.
			foreach (int Key in new List<int>(BitwiseOrRole.Keys))
			{
				if (BitwiseOrRole[Key] > Mscorlib) BitwiseOrRole[Key]--;
			}
		}
		#endregion
    }
}
