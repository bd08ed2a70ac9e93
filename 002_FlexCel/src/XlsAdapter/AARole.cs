/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Enums

	internal enum AARole
	{
		OriginalColor = 0,
		ValueSize = 1,
		CallvirtSetter = 2
    }

	#endregion
}
