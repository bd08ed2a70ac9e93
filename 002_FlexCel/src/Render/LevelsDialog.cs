/*
 * Remembers integer keys and answers whether a run of consecutive keys has all been seen.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class LevelsDialog
	{
		internal bool Shorthands(int CharacterClass, int LoginRequired)
		{
			for (int i = 0; i < LoginRequired; i++)
			{
				if (!this.ReplicaNumber.ContainsKey(CharacterClass + i))
				{
					// Only single-key queries record their key, so Shorthands(5,1) gives false,
					// then true on a repeat call; a zero count returns true.
					if (LoginRequired == 1)
					{
						this.ReplicaNumber.Add(CharacterClass, true);
					}
					return false;
				}
			}
			return true;
		}

		private readonly Dictionary<int, bool> ReplicaNumber = new Dictionary<int, bool>();
	}
}
