/*
 * Parses a sort text such as "Name, Price DESC" into field names with a direction, ascending
 * unless the last word of an item says DESC.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal struct TLinqDataOrderField
	{
		internal string FieldName;
		internal bool Descending;

		/// <summary>
		/// A null text gives null. Each comma-separated item is trimmed; when its last blank is
		/// followed by at least two characters, a final word of DESC or ASC (ignoring case) is cut
		/// off. So "Price desc" gives Price descending, and "Id" stays Id ascending.
		/// </summary>
		public static TLinqDataOrderField[] Parse(string OrderText)
		{
			if (OrderText == null) return null;
			string[] fields = OrderText.Split(',');
			TLinqDataOrderField[] retVal = new TLinqDataOrderField[fields.Length];

			for(int i = 0; i < retVal.Length; i++)
			{
				retVal[i] = new TLinqDataOrderField();
				string TrimLine = fields[i].Trim();
				int lastblank = TrimLine.LastIndexOf(' ');
				retVal[i].FieldName = TrimLine;
				if (lastblank > 0 && lastblank < TrimLine.Length - 2)
				{
                    string end = TrimLine.Substring(lastblank + 1).Trim();
					if (string.Equals(end, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						retVal[i].Descending = true;
						retVal[i].FieldName = TrimLine.Substring(0, lastblank).Trim();
						continue;
					}
					if (string.Equals(end, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						retVal[i].FieldName = TrimLine.Substring(0, lastblank).Trim();
						continue;
					}
				}
			}	
			return retVal;
		}
	}
}
