using System;

namespace FlexCel.Report
{
	/// <summary>
	/// Parses a comma-separated sort list into entries holding the column text and a descending
	/// flag.
	/// </summary>
	internal struct EntityResolver
	{
		internal string ColonRole;
		internal bool PostRequest;

		public static EntityResolver[] WriteMemory(string ConnectionName)
		{
			// Null input gives null rather than an empty array.
			if (ConnectionName == null) return null;

			string[] Select = ConnectionName.Split(',');

			EntityResolver[] Defs = new EntityResolver[Select.Length];
			for (int T = 0; T < Defs.Length; T++)
			{
				Defs[T] = new EntityResolver();

				string Ex = Select[T].Trim();

				int Lastspace = Ex.LastIndexOf(' ');

				Defs[T].ColonRole = Ex;

				// The suffix must follow an inner space and be at least two characters long. For
				// "name DESC", Lastspace is 4 and 4 < 7, so the entry becomes "name" with
				// PostRequest true. An unrecognised suffix, as in "first name", keeps the whole
				// trimmed text.
				if (Lastspace > 0 && Lastspace < Ex.Length - 2)
				{
					string SortOrder = Ex.Substring(Lastspace + 1).Trim();
					if (string.Equals(SortOrder, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						Defs[T].PostRequest = true;
						Defs[T].ColonRole = Ex.Substring(0, Lastspace).Trim();
					}
					else if (string.Equals(SortOrder, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						Defs[T].ColonRole = Ex.Substring(0, Lastspace).Trim();
					}
				}
			}
			return Defs;
		}
	}
}
