/*
 * Extends DestinationBar with an int array. After the base check passes, equality needs the other
 * object to be a Constructor whose array matches element by element; two null arrays match, but
 * one null does not.
 */
#pragma warning disable 1591

namespace FlexCel.Core
{
	internal class Constructor : DestinationBar
	{
		internal int[] Data;

		internal Constructor(int[] data) : base(0)
		{
			Data = data;
		}

		internal override bool GetBlobIndex(ListEx other)
		{
			if (!base.GetBlobIndex(other)) return false;

			Constructor o = other as Constructor;
			if (o == null) return false;

			if (o.Data == null) return Data == null;
			if (Data == null) return false;
			if (Data.Length != o.Data.Length) return false;

			for (int i = 0; i < Data.Length; i++)
			{
				if (Data[i] != o.Data[i]) return false;
			}
			return true;
		}
	}
}
