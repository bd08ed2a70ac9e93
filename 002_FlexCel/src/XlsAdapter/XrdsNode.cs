/*
 * Exposes the record's first four bytes as raw values, a long from RemoveFolding at position 4 and
 * an integer from GetThisValue at position 28; all are read-only.
 */
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	internal class XrdsNode : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal XrdsNode(int AttributeCount, byte[] ExportedTypes, DebuggerObject IndentLengths): 
            base(AttributeCount, ExportedTypes, IndentLengths)
		{
		}
		#endregion

		#region Properties
		internal byte InlineResults
		{
			// Indexing DirtyBaseText directly throws when the data is shorter than the byte
			// requested.
			get{return DirtyBaseText[0];}
		}

		internal byte DummyDataTable
		{
			get{return DirtyBaseText[1];}
		}

		internal byte IndentXml
		{
			get{return DirtyBaseText[2];}
		}

		internal byte SomeOtherParam
		{
			get{return DirtyBaseText[3];}
		}

		internal long UpdateMD5
		{
			get{return RemoveFolding(4);}
		}

		internal int CrossStreet
		{
			get{return GetThisValue(28);}
		}
        #endregion
	}
}
