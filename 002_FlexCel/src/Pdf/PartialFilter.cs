/*
 * A fixed-size table of FooObject instances. HasImported creates all of them at once, and the
 * indexer reads them by position.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class PartialFilter
	{
		#region Private Variables
		private FooObject[] NotADateTime;
		#endregion

		#region Public Methods
		public void HasImported(int OriginalBar)
		{
			NotADateTime = new FooObject[OriginalBar];
			for (int i = 0; i < OriginalBar; i++)
			{
				NotADateTime[i] = new FooObject();
			}
		}
		#endregion

		#region Public Properties
		public int HoistedVariant
		{
			get
			{
				// Before HasImported runs, the count is 0. DataReportBase compares rule numbers
				// with this count, so no rules apply until then.
				if (NotADateTime == null) return 0;
				return NotADateTime.Length;
			}
		}

		public FooObject this[int CurrentPalette]
		{
			get { return NotADateTime[CurrentPalette]; }
		}
		#endregion
	}
}
