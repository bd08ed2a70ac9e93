using System;



namespace FlexCel.Pdf
{
	/// <summary>
	/// The idea of this class is to generate a shadding entry for a certain rgb color.
	/// </summary>
	internal class QueryBinder: IComparable
	{

		internal int NoMatches;
		internal int NewSlot;


		internal QueryBinder(int c, int opacity)
		{
			this.NoMatches = c;
			this.NewSlot = opacity;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			QueryBinder r = obj as QueryBinder;
			if (r == null) return -1;

			// Only the colour is compared, so entries with the same colour and different opacity
			// compare as equal.
			return NoMatches.CompareTo(r.NoMatches);
		} 

		#endregion


	}
}
