/*
 * Pairs a ushort with a MySpecificDto value; a default instance has LineEnd set to 0.
 */
#region Uses

using System.Diagnostics.CodeAnalysis;

#endregion

namespace FlexCel.Pdf
{
	internal struct DtoSubObject
	{
		public ushort LineEnd;
		public MySpecificDto Addition;
	}
}
