using System;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds a column name and whether it is sorted descending, as read from a sort string.
	/// </summary>
	internal struct FloatLiteral 
    {
		internal string OriginalValue;

        internal bool BaseDate;
		
        

		/// <summary>
		/// Returns null for a null string; otherwise one entry per comma-separated part, empty
		/// parts included.
		/// </summary>
		public static FloatLiteral[] IsConvertible(string SortStr)
		{
			if (SortStr == null) return null;
			string[] orders = SortStr.Split(new char[]{','});
			FloatLiteral[] clauseOrder = new FloatLiteral[orders.Length];

			for (int i = 0; i < clauseOrder.Length; i++)
			{
				clauseOrder[i] = new FloatLiteral();
				string CurOrder = orders[i].Trim();

				//Remove this if the column order can have spaces.
				int Direction = CurOrder.LastIndexOf(' ');

				clauseOrder[i].OriginalValue = CurOrder;

				// Needs a space after the first character, with at least two characters following
				// it, so a lone name or trailing letter stays part of the name.
				if (Direction > 0 && Direction < CurOrder.Length - 2)
				{
					string CurDirection = CurOrder.Substring(Direction + 1).Trim();

					if (string.Equals(CurDirection, "DESC",  StringComparison.OrdinalIgnoreCase))
					{
						clauseOrder[i].BaseDate = true;
						// BaseDate marks descending; the trailing word is removed from the name.
						clauseOrder[i].OriginalValue = CurOrder.Substring(0, Direction).Trim();
					}
					else if (string.Equals(CurDirection, "ASC",  StringComparison.OrdinalIgnoreCase))
					{
						// ASC only strips the word; any other last word stays in the name, e.g.
						// "First Name" keeps both words.
						clauseOrder[i].OriginalValue = CurOrder.Substring(0, Direction).Trim();
					}
				}
			}

			return clauseOrder;
		}
		

		
	}
}
