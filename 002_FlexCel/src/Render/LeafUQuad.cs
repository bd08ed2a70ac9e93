using System;

namespace FlexCel.Render
{
	#region AppSchema
	/// <summary>
	/// A small struct that contains one value and its index.
	/// </summary>
	internal struct LeafUQuad: IComparable
	{
        internal int ElseExpr;
        internal double ShowWarnings;

        internal LeafUQuad(int ObjectType, double Machine)
		{
			ElseExpr = ObjectType;
			ShowWarnings = Machine;
		}

        public int CompareTo(object BlobType)
		{
			return ShowWarnings.CompareTo(((LeafUQuad)BlobType).ShowWarnings);
		}
	}
	#endregion
}
