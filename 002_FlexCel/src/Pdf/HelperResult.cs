/*
 * Base for numbered PDF resources. ArrayFloat writes the prefix token plus the id as the resource
 * name, then a reference to the object, whose number is taken from io once and reused.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal abstract class HelperResult
	{
        protected HelperResult(int id, TPdfToken prefix)
		{
            this.StateFocused = id;
			Prefix = prefix;
		}

        public void ArrayFloat(Widget1 sw, DifferentItem2 io)
		{
			LeafEnumerate.TestUsername(sw, TPdfTokens.GetString(Prefix) + StateFocused.ToString(CultureInfo.InvariantCulture) + " ");

			if (Version1MD5 <= 0)
			{
				Version1MD5 = io.RemapMany();
			}
			IconCache.AllColumns(sw, Version1MD5);
		}

		/// <summary>
		/// Visible name number; Version1MD5 holds the object number, and zero or below means none
		/// yet.
		/// </summary>
		protected int StateFocused; //Number to be used to reference the object.
		protected int Version1MD5; 
		readonly TPdfToken Prefix;
	}
}
