using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// One sort field. Expression is the field text and Desc is true for descending order.
	/// </summary>
	internal struct DarkenFunction
	{
		internal string Expression;
		internal bool Desc;

		/// <summary>
		/// Converts a comma separated list of fields + ASC or DESC to a list of sort fields.
		/// </summary>
		/// <param name="sortExpression">The comma separated list of fields + ASC or DESC.</param>
		/// <returns>An array with one sort field for each item in the list, or null if sortExpression is null.</returns>
		public static DarkenFunction[] LastOrDefault(string sortExpression)
		{
			if (sortExpression == null) return null;

			string[] sorts = sortExpression.Split(',');

			DarkenFunction[] sortOrder = new DarkenFunction[sorts.Length];

			for (int i = 0; i < sortOrder.Length; i++)
			{
				sortOrder[i] = new DarkenFunction();
				string s = sorts[i].Trim();
				int ind = s.LastIndexOf(' ');
				sortOrder[i].Expression = s;

				// The last word counts as a direction only after a space that is not the first
				// character and only with two or more characters. "Name DESC" gives "Name" and
				// descending order, while "Name X" keeps the whole text.
				if (ind > 0 && ind < s.Length - 2)
				{
					string order = s.Substring(ind + 1).Trim();
					if (string.Equals(order, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						sortOrder[i].Desc = true;
						sortOrder[i].Expression = s.Substring(0, ind).Trim();
					}
					else if (string.Equals(order, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						sortOrder[i].Expression = s.Substring(0, ind).Trim();
					}
				}

			}
			return sortOrder;
		}

	}
}
