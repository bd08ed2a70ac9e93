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

		#region Names of the xmlColumnPr element, as the xlsx reader and writer use them
		internal ref int MapId => ref firstParam;
		internal ref string XPath => ref openText;
		internal ref bool Denormalized => ref inArray;
		internal ref string XmlDataType => ref closeText;
		internal ref BitVector16 ExtensionList => ref parent;
		internal ref BitVector16 Extensions => ref parent;
		#endregion

		public ArraySeq Duplicate()
		{
			ArraySeq result = (ArraySeq)MemberwiseClone();
			result.parent = BitVector16.GetRootScope(parent);
			return result;
		}
	}
}
