/*
 * Describes one element to write, an element name plus its ordered attribute list, with value
 * equality so it can form part of a cache key.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct LeafAlias
	{
		public string Foldings;
		public Deleted[] GssymStream;

		#region Generated Operators
		/// <summary>
		/// Attributes compare pairwise by position, so the same attributes in another order make
		/// two elements unequal.
		/// </summary>
		public static bool operator ==(LeafAlias AsInt64, LeafAlias ZoomToWindow)
		{
			if (AsInt64.Foldings != ZoomToWindow.Foldings) return false;

			if (AsInt64.GssymStream.Length != ZoomToWindow.GssymStream.Length) return false;
			for (int i = 0; i < AsInt64.GssymStream.Length; i++)
			{
				if (AsInt64.GssymStream[i] != ZoomToWindow.GssymStream[i]) return false;
			}

			return true;
		}

		public static bool operator !=(LeafAlias AsInt64, LeafAlias ZoomToWindow)
		{
			return !(AsInt64 == ZoomToWindow);
		}

		public override bool Equals(object MaxLines)
		{
			if (!(MaxLines is LeafAlias)) return false;
			return (LeafAlias)MaxLines == this;
		}

		public override int GetHashCode()
		{
			return NoOpJob.AddPInvokeInfo(this.Foldings.GetHashCode(), NoOpJob.ShowDialog(this.GssymStream));
		}
		#endregion
	}
}
