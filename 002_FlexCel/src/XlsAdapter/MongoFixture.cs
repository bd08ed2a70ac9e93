/*
 * Stores rectangles in a quad tree. Each node is either a leaf holding up to ten objects, or an
 * inner node with up to four quadrant children plus a list of objects that straddle its midlines.
 * InitClass fills a leaf until it is full, then squares its bounds to a power-of-two block and
 * pushes its objects down. An object outside an inner node's bounds gets a new enclosing parent,
 * which the caller must keep. StripXriScheme walks one path toward a cell, and GetBody visits
 * every node overlapping a range.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#region DesktopOnly
namespace FlexCel.XlsAdapter
{
	internal class MongoFixture<T>
		 where T:FakeReadIndex
	{

		/// <summary>
		/// A leaf splits as soon as it holds this many objects, so LeafObjects never overflows.
		/// </summary>
		private const int MaxObjects = 10;
		private int MinCol;
		private int MinRow;
		private int MaxCol;
		private int MaxRow;
		/// <summary>
		/// Holds objects that cross a midline, or that sit in a node too small to split, instead of
		/// moving them to a child.
		/// </summary>
		private List<T> InnerList;
		/// <summary>
		/// Non-null only while the node is a leaf; slots past LeafCount are null, which
		/// VisitObjects relies on.
		/// </summary>
		private T[] LeafObjects;
		private int LeafCount;
		private MongoFixture<T> TopLeft;
		private MongoFixture<T> BottomLeft;
		private MongoFixture<T> TopRight;
		private MongoFixture<T> BottomRight;


		/// <summary>
		/// Creates a quad tree with one element.
		/// </summary>
		public MongoFixture(T Obj)
		{
			LeafObjects = new T[MaxObjects];
			LeafObjects[0] = Obj;
			LeafCount = 1;
			MinCol = Obj.NativeInt;
			MinRow = Obj.Sessionless;
			MaxCol = Obj.FixedArray;
			MaxRow = Obj.IgnoredField;
		}

	    public MongoFixture(T Obj, int Col1, int Row1, int Col2, int Row2)
		{
			LeafObjects = new T[MaxObjects];
			LeafObjects[0] = Obj;
			LeafCount = 1;
			MinCol = Col1;
			MinRow = Row1;
			MaxCol = Col2;
			MaxRow = Row2;
		}

	    public MongoFixture(T Obj, MongoFixture<T> Node)
		{
			// Builds a parent covering both Obj and Node, with squared bounds; Obj is kept in
			// InnerList and Node becomes the one quadrant child it fits wholly inside.
			MinCol = Obj.NativeInt;
			MinRow = Obj.Sessionless;
			MaxCol = Obj.FixedArray;
			MaxRow = Obj.IgnoredField;

			ExtendBounds(Node);

			ReadRetType();
			InnerList = new List<T>();
			InnerList.Add(Obj);
			int MidCol, MidRow;
			GetMidPoints(out MidCol, out MidRow);
			if (Node.MaxRow <= MidRow)
			{
				if (Node.MaxCol <= MidCol)
				{
					TopLeft = Node;
					return;
				}
				if (Node.MinCol > MidCol)
				{
					TopRight = Node;
					return;
				}
			}
			else if (Node.MinRow > MidRow)
			{
				if (Node.MaxCol <= MidCol)
				{
					BottomLeft = Node;
					return;
				}
				if (Node.MinCol > MidCol)
				{
					BottomRight = Node;
					return;
				}
			}

			// Reached when Node straddles a midline of the new block; XlsErr.ErrInternal is passed
			// to PartialInvoker.BinaryGcd.
			PartialInvoker.BinaryGcd(XlsErr.ErrInternal, new object[0]);
		}

		/// <summary>
		/// Inserts object into quad tree.
		/// </summary>
		internal MongoFixture<T> InitClass(T Obj)
		{
			// Leaf case: store the object in the next slot and widen the bounds to include it.
			if (LeafObjects != null)
			{
				LeafObjects[LeafCount] = Obj;
				++LeafCount;

				if (Obj.NativeInt < MinCol) MinCol = Obj.NativeInt;
				if (Obj.Sessionless < MinRow) MinRow = Obj.Sessionless;

				if (Obj.FixedArray > MaxCol) MaxCol = Obj.FixedArray;
				if (Obj.IgnoredField > MaxRow) MaxRow = Obj.IgnoredField;

				if (LeafCount >= MaxObjects)
				{
					// Squaring first gives the children aligned halves; LeafObjects is cleared
					// only after SplitLeaf, which reads it.
					ReadRetType();
					SplitLeaf();
					LeafCount = 0;
					LeafObjects = null;
				}

				return this; 
			}

			// Inner case: an object inside the bounds goes down a level; otherwise the returned
			// new parent replaces this node in the caller.
			if (Obj.NativeInt >= MinCol && Obj.FixedArray <= MaxCol && Obj.Sessionless >= MinRow && Obj.IgnoredField <= MaxRow)
			{
				int MidCol, MidRow;
				GetMidPoints(out MidCol, out MidRow);
				InsertInChild(MidCol, MidRow, Obj);
				return this;
			}
			else
			{
				return new MongoFixture<T>(Obj, this);
			}
		}

		private void SplitLeaf()
		{			
			int MidCol, MidRow;
			GetMidPoints(out MidCol, out MidRow);

			for (int i = 0; i < LeafCount; i++)
			{
				T Obj = LeafObjects[i];

				InsertInChild(MidCol, MidRow, Obj);
			}
		}

		private void InsertInChild(int MidCol, int MidRow, T Obj)
		{
			// A node one cell wide or high cannot split, so everything goes to InnerList;
			// otherwise an object goes to a quadrant only if its rows and columns each lie on one
			// side of the midpoints.
			if (MaxCol > MinCol && MaxRow > MinRow)
			{
				if (Obj.IgnoredField <= MidRow)
				{
					if (Obj.FixedArray <= MidCol)
					{
						InsertInNode(ref TopLeft, Obj, MinCol, MinRow, MidCol, MidRow);
						return;
					}
					else if (Obj.NativeInt > MidCol)
					{
						InsertInNode(ref TopRight, Obj, MidCol + 1, MinRow, MaxCol, MidRow);
						return;
					}
				}
				else if (Obj.Sessionless > MidRow)
				{
					if (Obj.FixedArray <= MidCol)
					{
						InsertInNode(ref BottomLeft, Obj, MinCol, MidRow + 1, MidCol, MaxRow);
						return;
					}
					else if (Obj.NativeInt > MidCol)
					{
						InsertInNode(ref BottomRight, Obj, MidCol + 1, MidRow + 1, MaxCol, MaxRow);
						return;
					}
				}
			}
			if (InnerList == null) InnerList = new List<T>();
			InnerList.Add(Obj);
		}



		private void InsertInNode(ref MongoFixture<T> Node, T Obj, int Col1, int Row1, int Col2, int Row2)
		{
			// A missing child is created as a leaf with exactly the quadrant's bounds; a child
			// that cannot hold the object is wrapped in a new parent in its slot.
			if (Node == null)
			{
				Node = new MongoFixture<T>(Obj, Col1, Row1, Col2, Row2);
			}
			else if (NodeContains(Node, Obj.NativeInt, Obj.Sessionless, Obj.FixedArray, Obj.IgnoredField))
			{
				Node.InitClass(Obj);
			}
			else{
				Node = new MongoFixture<T>(Obj, Node);
			}
		}

		private bool NodeContains(MongoFixture<T> Node, int Col1, int Row1, int Col2, int Row2)
		{
			return (Col1 >= Node.MinCol && Col2 <= Node.MaxCol && Row1 >= Node.MinRow && Row2 <= Node.MaxRow);
		}

		/// <summary>
		/// Extends the dimensions of this node so the specified node can be contained in it.
		/// </summary>
		private void ExtendBounds(MongoFixture<T> Node)
		{
			if (MinCol > Node.MinCol) MinCol = Node.MinCol;
			if (MinRow > Node.MinRow) MinRow = Node.MinRow;

			if (MaxCol < Node.MaxCol) MaxCol = Node.MaxCol;
			if (MaxRow < Node.MaxRow) MaxRow = Node.MaxRow;
		}

		/// <summary>
		/// Grows the bounds to the smallest aligned power-of-two square covering them; e.g. columns
		/// 3..5 and rows 0..1 give s = 4, block 0..3 misses column 5, so s = 8 and both axes become
		/// 0..7.
		/// </summary>
		public void ReadRetType()
		{
			//get the size of the first cell (all cells are the same size).
			int s = Math.Max(MaxRow - MinRow, MaxCol - MinCol) + 1;

			//Round s up so it is a power of 2.
			s = NextPowerOf2(s);

			int RowMaxF = ((MinRow / s) * s) + s - 1;
			int ColMaxF = ((MinCol / s) * s) + s - 1;

			while (ColMaxF < MaxCol || RowMaxF < MaxRow)
			{
				s *= 2;

				RowMaxF = ((MinRow / s) * s) + s - 1;
				ColMaxF = ((MinCol / s) * s) + s - 1;
			}


			MaxRow = RowMaxF;
			MaxCol = ColMaxF;

			MinRow = MaxRow + 1 - s;
			MinCol = MaxCol + 1 - s;
		}



		/// <summary>
		/// Get the first power of 2 not smaller than x.
		/// </summary>
		private static int NextPowerOf2(int x)
		{
			// Copies the highest set bit into every lower bit, then adds one; e.g. 5 becomes 4,
			// then 7, then 8, and a power of two maps to itself.
			x--;
			x |= x >> 1;
			x |= x >> 2;
			x |= x >> 4;
			x |= x >> 8;
			x |= x >> 16;
			x++;
			return x;
		}

        internal List<T> StripXriScheme(int Col, int Row, out FakeReadIndex Bounds)
		{
			// A cell outside this node yields null Bounds and a null list.
			if (Col < MinCol || Col > MaxCol || Row < MinRow || Row > MaxRow)
			{
				Bounds = null;
				return null;
			}

            // GetChild narrows this at each level, so it ends as the region of the last node or
            // empty quadrant reached.
            Bounds = new FakeReadIndex(MinCol, MinRow, MaxCol, MaxRow);
			List<T> ObjectsInRange = new List<T>();

			GatherObjects(Col, Row, Bounds, ObjectsInRange);

			return ObjectsInRange;

		}

	
		/// <summary>
		/// Returns every object stored on the path to the cell, not only those that contain it; a
		/// leaf adds its filled slots.
		/// </summary>
		private void GatherObjects(int Col, int Row, FakeReadIndex Bounds, List<T> Result)
		{
			//Check the objects in this node that fall into the range.
			if (InnerList != null)
			{
				Result.AddRange(InnerList);
			}

			if (LeafObjects != null)
			{
				// Leaves have no children, so the walk ends here.
				for (int i = 0; i < LeafCount; i++) Result.Add(LeafObjects[i]);
				return;
			}

			// An empty quadrant ends the walk, but Bounds has already been narrowed to it.
			MongoFixture<T> n = GetChild(Col, Row, Bounds);

			if (n != null) n.GatherObjects(Col, Row, Bounds, Result);
			return;
		}

	



		private MongoFixture<T> GetChild(int Col, int Row, FakeReadIndex Bounds)
		{
			int MidCol, MidRow;
			GetMidPoints(out MidCol, out MidRow);

			if (Col <= MidCol)
			{
				Bounds.FixedArray = MidCol;

				if (Row <= MidRow)
				{
					Bounds.IgnoredField = MidRow;
					return TopLeft;
				}
				else
				{
					Bounds.Sessionless = MidRow + 1;
					return BottomLeft;
				}
			}
			else
			{
				Bounds.NativeInt = MidCol + 1;

				if (Row <= MidRow)
				{
					Bounds.IgnoredField = MidRow;
					return TopRight;
				}
				else
				{
					Bounds.Sessionless = MidRow + 1;
					return BottomRight;
				}
			}

		}



		private void GetMidPoints(out int MidCol, out int MidRow)
		{
			// Gives the last index of the lower half; e.g. 0..7 gives 3, splitting into 0..3 and
			// 4..7.
			MidCol = (MaxCol + MinCol + 1) / 2 - 1;
			MidRow = (MaxRow + MinRow + 1) / 2 - 1;
		}

        internal void GetBody(int Col1, int Row1, int Col2, int Row2, bool Flag, Action<T> Visitor)
		{

			// Skips this node and its whole subtree when the range misses its bounds.
			if (Col2 < MinCol || Col1 > MaxCol || Row2 < MinRow || Row1 > MaxRow)
				return; 

			VisitObjects(Col1, Row1, Col2, Row2, Flag, Visitor);
		}

        private void VisitObjects(int Col1, int Row1, int Col2, int Row2, bool Flag, Action<T> Visitor)
		{
			if (InnerList != null)
			{
				for (int i = 0; i < InnerList.Count; i++)
				{
					if (InnerList[i].GetLongValue(Col1, Row1, Col2, Row2, Flag))
					{
						Visitor(InnerList[i]);
					}
				}
			}

			if (LeafObjects != null)
			{
				for (int i = 0; i < LeafObjects.Length; i++)
				{
					// Leaf slots are filled in order, so the first null marks the end.
					if (LeafObjects[i] == null) break;
					if (LeafObjects[i].GetLongValue(Col1, Row1, Col2, Row2, Flag))
					{
						Visitor(LeafObjects[i]);
					}
				}

				return;
			}

			// All children are tried; each one prunes itself in GetBody.
			if (TopLeft != null) TopLeft.GetBody(Col1, Row1, Col2, Row2, Flag, Visitor);
			if (BottomLeft != null) BottomLeft.GetBody(Col1, Row1, Col2, Row2, Flag, Visitor);
			if (TopRight != null) TopRight.GetBody(Col1, Row1, Col2, Row2, Flag, Visitor);
			if (BottomRight != null) BottomRight.GetBody(Col1, Row1, Col2, Row2, Flag, Visitor);

		}
	}
}
#endregion DesktopOnly
