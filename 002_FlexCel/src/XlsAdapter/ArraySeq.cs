using System;

using FlexCel.Core;
#if (MONOTOUCH || MONOANDROID || NETSTANDARD2_0)
using ExtraMath = FlexCel.Core.MonoMath;
#else
using ExtraMath = System.Math;
#endif

namespace FlexCel.XlsAdapter
{
	internal class ArraySeq
	{
		internal bool inArray;
		internal BitVector16 parent;
		internal int firstParam;
		internal string openText;
		internal string closeText;

		public ArraySeq Duplicate()
		{
			ArraySeq result = (ArraySeq)MemberwiseClone();
			result.parent = BitVector16.GetRootScope(parent);
			return result;
		}
	}
}
