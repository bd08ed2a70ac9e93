#if (SILVERLIGHT_BUILD)
using FlexCel.XlsAdapterSilverlight;
#else
using FlexCel.XlsAdapter;
#endif


namespace FlexCel.Core
{
	internal class Creator: Entity3
	{
		internal Creator(StringSeq Parameter,  AReference DateTimeToRow)
			: base (Parameter, DateTimeToRow, -53, 53, 0, 281474976710655, true, false)
		{
		}

		protected override object OutlineEvent(long WhatType, long MyPersistency)
		{
			if (WhatType < 0) return  MyPersistency << (int)-WhatType;
			return	MyPersistency >> (int)WhatType;
		}

	}
}
