using FlexCel.Core;
using System.Security;

namespace FlexCel.Core
{
#if MONOTOUCH
	[global::Foundation.Preserve(AllMembers = true)]
#endif

	struct RangeVariable
    {
        public readonly sbyte [] Suceeded;
        public readonly int [] ParentWindow;

        public RangeVariable (sbyte [] sbyteValues, int [] intValues)
        {
            Suceeded  = sbyteValues;
            ParentWindow  = intValues;
        }
    }


}
