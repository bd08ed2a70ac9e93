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
		internal TKeptXmlElementList parent;
		internal int firstParam;
		internal string openText;
		internal string closeText;

		#region Names of the xmlColumnPr element, as the xlsx reader and writer use them
		internal ref int MapId => ref firstParam;
		internal ref string XPath => ref openText;
		internal ref bool Denormalized => ref inArray;
		internal ref string XmlDataType => ref closeText;
		internal ref TKeptXmlElementList ExtensionList => ref parent;
		internal ref TKeptXmlElementList Extensions => ref parent;
		#endregion

		public ArraySeq Duplicate()
		{
			ArraySeq result = (ArraySeq)MemberwiseClone();
			result.parent = TKeptXmlElementList.GetRootScope(parent);
			return result;
		}
	}
}
