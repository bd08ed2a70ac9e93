/*
 * Uses ArrayQuantity for plain MvxSetupState records and adds no behaviour.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class GroupsSample: ArrayQuantity<MvxSetupState>
	{
		public GroupsSample()
		{
		}
	}
}
