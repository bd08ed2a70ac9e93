/*
 * A value type with three ushort fields that the constructor sets together; TreeTraversal searches
 * arrays of these and returns Reflection from the match.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct SubSubSource
	{

		#region Variables
		public ushort EofHandler;
		public ushort LockOnInsert;
		public ushort Reflection;
		#endregion
		#region Constructors

		public SubSubSource(ushort IsExpired, ushort IsSparse, ushort Unmute)
		{
			EofHandler = IsExpired;
			LockOnInsert = IsSparse;
			Reflection = Unmute;
		}
		#endregion
	}

}
