/*
 * Holds a uint and a ushort array. MsgtryPkg keeps the caller's array, not a copy.
 */
namespace FlexCel.Pdf
{
	internal class Yammer
	{
		internal uint FAsyncEH;
		internal ushort[] DeltaLineEnd;

		internal void MsgtryPkg(ushort[] ReferenceCount)
		{
			DeltaLineEnd = ReferenceCount;
		}
	}
}
