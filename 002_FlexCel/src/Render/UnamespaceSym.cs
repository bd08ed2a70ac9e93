/*
 * Value type describing a clip shape as a kind, a clipping style and a point array, with value
 * equality so that two of them can be compared directly.
 */
namespace FlexCel.Render
{
	internal struct UnamespaceSym
	{
		public InnerDest NotInheritable;
	public FlexCel.Core.TClippingStyle BsonValueList;
	public FlexCel.Core.TPointF[] FastSerializer;
public UnamespaceSym(InnerDest aKind, FlexCel.Core.TClippingStyle aClippingStyle, FlexCel.Core.TPointF[] aPoints) {

			NotInheritable = aKind;
			BsonValueList = aClippingStyle;
			FastSerializer = aPoints;
		}
/// <summary>
/// Two values are equal only when their kinds match and their point arrays have the same length and
/// equal points in order. BsonValueList is not compared, so values that differ only in clipping
/// style count as equal.
/// </summary>
public static bool operator == (UnamespaceSym left, UnamespaceSym right) {
			if (left.NotInheritable != right.NotInheritable)
			{
				return false;
			}

			if (left.FastSerializer.Length != right.FastSerializer.Length)
			{
				return false;
			}

			for (int i = 0; i < left.FastSerializer.Length; i++)
			{
				if (left.FastSerializer[i] != right.FastSerializer[i])
				{
					return false;
				}
			}

			return true;

		}
	public static bool operator != (UnamespaceSym left, UnamespaceSym right) {
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is UnamespaceSym))
			{
				return false;
			}

			return (UnamespaceSym)obj == this;
		}

		public override int GetHashCode()
		{
			return FlexCel.Core.ArrayChunk.WriteCharBytes(new int[] {FlexCel.Core.ArrayChunk.GetPoints4(FastSerializer), (int)NotInheritable});
		}
    }
}
