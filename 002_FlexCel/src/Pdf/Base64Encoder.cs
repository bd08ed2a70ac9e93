/*
 * Pairs two indices, storing the first plus one so a default struct reports IsAcquired as -1.
 */
using System.Runtime;

namespace FlexCel.Pdf
{
	internal struct Base64Encoder
	{
		private readonly int value;
		public readonly ushort DateOnlyString;

		public Base64Encoder(int firstIndex, ushort lastIndex)
		{
			this.value = firstIndex + 1;
			DateOnlyString = lastIndex;
		}

		public int IsAcquired
		{
			get
			{
				return value - 1;
			}
		}

	}
}
