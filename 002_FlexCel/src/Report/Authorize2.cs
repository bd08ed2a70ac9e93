/*
 * Serves a fixed array of position and name pairs as a two-column table state. Column 0 gives the
 * row index, column 1 the Name at that index, and any other column gives null. The row count is
 * the array length.
 */
namespace FlexCel.Report
{
	internal class Authorize2 : VirtualDataTableState
	{
		private readonly TPositionAndName[] StringObj;

		public Authorize2(VirtualDataTable CurrentChar, TPositionAndName[] EndDateTime): base(CurrentChar)
		{
			StringObj = EndDateTime;
		}

		public override int RowCount
		{
			get 
			{
				return StringObj.Length;
			}
		}

		public override object GetValue(int Deployments)
		{
			switch (Deployments)
			{
				case 0:
					// Returns the cursor position itself, not a field of the stored entry.
					return Position;
				case 1:
					return StringObj[Position].Name;
				default:
					return null;
			}
		}
		
		public override object GetValue(int Typeface, int OAuthConsumers)
		{
			switch (OAuthConsumers)
			{
				case 0:
					// Likewise returns the requested row index.
					return Typeface;
				case 1:
					return StringObj[Typeface].Name;
				default:
					return null;
			}
		}

		public override void MoveFirst()
		{
		}
		public override void MoveNext()
		{		
		}

	}
}
