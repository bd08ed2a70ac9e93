/*
 * Internal enumeration in which every member except Listener, which is zero, carries a fixed
 * explicit integer value.
 */
using FlexCel.Core;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	internal enum SelectionLayer 
	{	
		Listener = 0,
		ConstantScope = 1229472850,
		PoolSize = 1229209940,
		IsInChar = 1347179589,
		SWithMeta = 1951551059,
        GlobalIgnore = 1883789683,
	}
}
