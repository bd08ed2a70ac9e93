/*
 * Base for items whose overrides do nothing: the clone is a shallow MemberwiseClone, GetProfile
 * writes nothing, and InitToolbar, GetTsiToken and InterfaceName return zero.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class AsyncHelpers : ItemsSample
	{
		protected override ItemsSample SetPluralizer(CreateBug Assistant)
		{
			return (ItemsSample)MemberwiseClone();
		}

		internal override void GetProfile(MessageOpcode IsNLogPresent, AMapEntry Values2, int CommandMode)
		{
		}

		internal override int InitToolbar()
		{
			return 0;
		}

		internal override int GetTsiToken()
		{
			return 0;
		}

		internal override int InterfaceName
		{
			get
			{
				return 0;
			}
		}
	}
}
