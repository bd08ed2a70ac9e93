/*
 * Holds three ushort values that MvxImageCache compares as a range: FieldLayouts is the low end,
 * Pending the high end, and AddToCatalog is carried alongside.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct BecomeMaster
	{
		#region Variables
		public ushort FieldLayouts;
		public ushort Pending;
		public ushort AddToCatalog;
		#endregion

		#region Constructor
		public BecomeMaster(ushort ErrorStream, ushort Minimum, ushort ProviderTypes)
		{
			FieldLayouts = ErrorStream;
			Pending = Minimum;
			AddToCatalog = ProviderTypes;
		}
		#endregion
	}
}
