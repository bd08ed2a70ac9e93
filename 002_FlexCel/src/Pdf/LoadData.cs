/*
 * Base class for named resources. A resource is written as a name built from a prefix token and
 * Increment, followed by a reference to its object.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal abstract class LoadData
	{
		protected int Increment;
		protected int LiteralDouble;

		private readonly TPdfToken CbSyms;

		protected LoadData(int ShowBaseTypes, TPdfToken SelectedIndex)
		{
			Increment = ShowBaseTypes;
			CbSyms = SelectedIndex;
		}

		public void FormatRange(ResolveFlags PaintBrushes, SetChannel IsFreeOfCharge)
		{
			BadJob2.BuildOptions(PaintBrushes, ObjectPool.TryRemoveRule(CbSyms) + Increment.ToString(CultureInfo.InvariantCulture) + " ");

			// The object number is reserved on the first call only, so later calls refer to the
			// same object.
			if (LiteralDouble <= 0)
			{
				LiteralDouble = IsFreeOfCharge.ToGdkPoint();
			}
			BytesFormatter.Test3655Case2(PaintBrushes, LiteralDouble);
		}
	}
}
