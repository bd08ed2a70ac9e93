/*
 * A dictionary from int to bool whose indexer returns false for a missing key instead of throwing;
 * setting adds or replaces the entry.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class ExitCode:Dictionary<int, bool>
	{
		public bool this[int AverageRating]
		{
			get
			{
				bool Obj;
				if (!TryGetValue(AverageRating, out Obj)) return false;
				return Obj;
			}

			set
			{
				base[AverageRating] = value;
			}
		}

	}
}
