/*
 * Indexes rectangles in a quadtree so that every rectangle that might cover a point can be
 * gathered quickly. Each T gives min X and Y as MessageQueue and TickPending, and max X and Y as
 * ResolvedEvent and FlagAbstract. A node starts as a leaf with a small buffer. When the buffer
 * fills, the node's bounds are snapped to an aligned power-of-two square and the buffered items
 * move into quadrants, while items crossing a midpoint stay on the node. Callers must keep the
 * node EmptyIsNull returns, because an item outside the root's bounds produces a new parent root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Stores ranges in a tree that splits its area in four quadrants, so the ranges that might contain
	/// a given point can be found quickly.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class DataApi<T> where T: TXFRecordFields
	{
		#region Variables
		/// <summary>
		/// Inclusive bounds of the area this node covers; leaves widen them to fit each item, and
		/// split or parent nodes have them snapped by BuildAssembly.
		/// </summary>
		private int MinX;
		private int MinY;
		private int MaxX;
		private int MaxY;

		/// <summary>
		/// Items that straddle a midpoint of this node, plus, in a parent made by the third
		/// constructor, the item that created it; they belong to no single quadrant.
		/// </summary>
		private List<T> Items;
		/// <summary>
		/// Leaf storage; non-null marks the node as a leaf, and it is set to null once the node has
		/// been split.
		/// </summary>
		private T[] Buffer;
		private int BufferCount;

		private DataApi<T> LowXLowY;
		private DataApi<T> LowXHighY;
		private DataApi<T> HighXLowY;
		private DataApi<T> HighXHighY;
		#endregion

		#region Constructor
		private const int BufferSize = 10; /*always > 1*/

		public DataApi(T firstItem)
		{
			Buffer = new T[BufferSize];
			Buffer[0] = firstItem;
			BufferCount = 1;
			MinX = firstItem.MessageQueue;
			MinY = firstItem.TickPending;
			MaxX = firstItem.ResolvedEvent;
			MaxY = firstItem.FlagAbstract;
		}

		public DataApi(T firstItem, int minX, int minY, int maxX, int maxY)
		{
			Buffer = new T[BufferSize];
			Buffer[0] = firstItem;
			BufferCount = 1;
			MinX = minX;
			MinY = minY;
			MaxX = maxX;
			MaxY = maxY;
		}

		/// <summary>
		/// Builds a parent over child and a new item: the bounds are the union of both, snapped by
		/// BuildAssembly, the item goes into Items and child goes into the quadrant that holds it
		/// wholly.
		/// </summary>
		public DataApi(T item, DataApi<T> child)
		{
			MinX = item.MessageQueue;
			MinY = item.TickPending;
			MaxX = item.ResolvedEvent;
			MaxY = item.FlagAbstract;

			ExpandTo(child);

			BuildAssembly();
			Items = new List<T>();
			Items.Add(item);
			int Xmid, Ymid;
			GetMid(out Xmid, out Ymid);
			if (child.MaxY <= Ymid)
			{
				if (child.MaxX <= Xmid)
				{
					LowXLowY = child;
					return;
				}

				if (child.MinX > Xmid)
				{
					HighXLowY = child;
					return;
				}
			}
			else if (child.MinY > Ymid)
			{
				if (child.MaxX <= Xmid)
				{
					LowXHighY = child;
					return;
				}

				if (child.MinX > Xmid)
				{
					HighXHighY = child;
					return;
				}
			}

			// Reached when child straddles a midpoint of the new bounds, which this placement
			// cannot hold.
			LeafLong.SeatGrid(XlsErr.ErrInternal);
		}
		#endregion

		#region Private Methods
        /// <summary>
        /// Adds item and returns the node to use as root from now on: this node, or a new parent
        /// when the item lies outside a split node's bounds.
        /// </summary>
        internal DataApi<T> EmptyIsNull(T item)
		{
			if (Buffer != null)
			{//there is a vector here, use it.
                Buffer[BufferCount] = item;
				BufferCount++;

				if (item.MessageQueue < MinX) MinX = item.MessageQueue;
				if (item.TickPending < MinY) MinY = item.TickPending;
				if (item.ResolvedEvent > MaxX) MaxX = item.ResolvedEvent;
				if (item.FlagAbstract > MaxY) MaxY = item.FlagAbstract;

				if (BufferCount < BufferSize) return this;

				// On the tenth item the leaf splits: its bounds are snapped, then all ten items
				// are sent to quadrants or to Items.
				BuildAssembly();
				DistributeBuffer();
				BufferCount = 0;
				Buffer = null; //free the one-lementVec
				return this; 
			}

            if (item.MessageQueue >= MinX && item.ResolvedEvent <= MaxX && item.TickPending >= MinY && item.FlagAbstract <= MaxY)
			{
				int Xmid, Ymid;
				GetMid(out Xmid, out Ymid);
                AddToChild(Xmid, Ymid, item);
				return this;                
			}

            return new DataApi<T>(item, this);
		}

        private void DistributeBuffer()
		{
			int Xmid, Ymid;
			GetMid(out Xmid, out Ymid);			

			for (int i = 0; i < BufferCount; i ++)
			{
                T item = Buffer[i];
                AddToChild(Xmid, Ymid, item);
			}
		}


        private void AddToChild(int xMid, int yMid, T item)
		{
			// A cell only one unit wide or tall is not divided further, so its items stay in
			// Items.
			if (MaxX > MinX && MaxY > MinY)
			{
				// An item goes to a quadrant only if it lies wholly on one side of both midpoints;
				// with X bounds 0..7 and mid 3, an item spanning X 2..5 crosses and stays here.
				if (item.FlagAbstract <= yMid)
				{
					if (item.ResolvedEvent <= xMid)
					{
						AddToNode(ref LowXLowY, item, MinX, MinY, xMid, yMid);
						return;
					}
					if (item.MessageQueue > xMid)
					{
						AddToNode(ref HighXLowY, item, xMid + 1, MinY, MaxX, yMid);
						return;
					}
				}
				else if (item.TickPending > yMid)
				{
					if (item.ResolvedEvent <= xMid)
					{
						AddToNode(ref LowXHighY, item, MinX, yMid + 1, xMid, MaxY);
						return;
					}
					if (item.MessageQueue > xMid)
					{
						AddToNode(ref HighXHighY, item, xMid + 1, yMid + 1, MaxX, MaxY);
						return;
					}
				}
			}

			if (Items == null) Items = new List<T>();
			Items.Add(item);
		}

        private void AddToNode(ref DataApi<T> node, T item, int minX, int minY, int maxX, int maxY)
		{
			if (node == null)
			{
				node = new DataApi<T>(item, minX, minY, maxX, maxY);
				return;
			}

			// A node that already covers the item takes it directly; its EmptyIsNull then returns
			// itself, so the result is not needed.
			if (Contains(node, item.MessageQueue, item.TickPending, item.ResolvedEvent, item.FlagAbstract))
			{//The node is complete inside node
				node.EmptyIsNull(item);
				return;
			}

			//Create a new node from both nodes.
			node = new DataApi<T>(item, node);
		}

        private bool Contains(DataApi<T> node, int minX, int minY, int maxX, int maxY)
		{
			return minX >= node.MinX && maxX <= node.MaxX && minY >= node.MinY && maxY <= node.MaxY;
		}

        private void ExpandTo(DataApi<T> other)
		{
            if (MinX > other.MinX) MinX = other.MinX;
            if (MinY > other.MinY) MinY = other.MinY;
            if (MaxX < other.MaxX) MaxX = other.MaxX;
            if (MaxY < other.MaxY) MaxY = other.MaxY;
		}
		
		public void BuildAssembly()
		{			
			// Example: X 3..5 and Y 0..1 give size 3, which rounds to 4; Xmid 3 is below MaxX 5,
			// so size doubles to 8 and the bounds become 0..7 on both axes.
			int size = Math.Max(MaxY - MinY, MaxX - MinX) + 1;
			size = NextPowerOfTwo(size);
			int Ymid = MinY / size * size + size - 1;
			int Xmid = MinX / size * size + size - 1;

			// Doubling continues until one aligned block reaches both maxima, so the result is a
			// square whose min is a multiple of its size.
			while (Xmid < MaxX || Ymid < MaxY)
			{
				size *= 2;
				Ymid = MinY / size * size + size - 1;
				Xmid = MinX / size * size + size - 1;
			}

			MaxY = Ymid;
			MaxX = Xmid;
			MinY = MaxY + 1 - size;
			MinX = MaxX + 1 - size;
		}

		/// <summary>
		/// Rounds up to a power of two by smearing the highest set bit of value-1 downward: 3 gives
		/// 4, 4 stays 4, 1 stays 1.
		/// </summary>
		private static int NextPowerOfTwo(int value)
		{
			value--;
			value |= value >> 1;
			value |= value >> 2;
			value |= value >> 4;
			value |= value >> 8;
			value |= value >> 16;
			value++;
			return value;
		}
		#endregion

		#region Internal Methods
        /// <summary>
        /// Returns null for a point outside the root; otherwise it returns the items of every node
        /// on the path down to the point, with bounds narrowed to the last quadrant chosen on that
        /// path.
        /// </summary>
        internal List<T> Definitions(int x, int y, out TXFRecordFields bounds)
		{
			if (x < MinX || x > MaxX || y < MinY || y > MaxY)
			{
				bounds = null;
				return null;
			}

            bounds = new TXFRecordFields(MinX, MinY, MaxX, MaxY);
			List<T> result = new List<T>();
			Collect(x, y, bounds, result);
			return result;
		}

        private void Collect(int x, int y, TXFRecordFields bounds, List<T> result)
		{
			// A leaf's buffer ends the walk, while other nodes descend only into the quadrant that
			// contains the point.
			if (Items != null) result.AddRange(Items);
            if (Buffer != null) result.AddRange(Buffer.Take(BufferCount));
			
			else
			{
				DataApi<T> child = GetChild(x, y, bounds);
				if (child != null) child.Collect(x, y, bounds, result);
			}
		}

		/// <summary>
		/// Shrinks bounds in place to the chosen quadrant while picking it.
		/// </summary>
		private DataApi<T> GetChild(int x, int y, TXFRecordFields bounds)
		{ 						
			int Xmid, Ymid;
			GetMid(out Xmid, out Ymid);
			
			if (x <= Xmid)
			{
				bounds.ResolvedEvent = Xmid;
				if (y <= Ymid)
				{
					bounds.FlagAbstract = Ymid; return LowXLowY;
				}

				bounds.TickPending = Ymid + 1; return LowXHighY;
			}

			bounds.MessageQueue = Xmid + 1;
			if (y <= Ymid)
			{
				bounds.FlagAbstract = Ymid; return HighXLowY;
			}

			bounds.TickPending = Ymid + 1; return HighXHighY;
		}

		/// <summary>
		/// Each midpoint is the last coordinate of the low half: for 0..7, (7+0+1)/2-1 = 3, so the
		/// halves are 0..3 and 4..7.
		/// </summary>
		private void GetMid(out int xMid, out int yMid)
		{
			xMid = (MaxX + MinX + 1) / 2 - 1;
			yMid = (MaxY + MinY + 1) / 2 - 1;
		}		
		#endregion

	}
}
