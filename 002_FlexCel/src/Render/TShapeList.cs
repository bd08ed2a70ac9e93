using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// The objects of one block of the object index <see cref="TObjectIndex"/>, or the objects it finds in a range
	/// of cells, kept in the order that its comparer gives (the object index).
	/// </summary>
	internal class TShapeList : List<TShapeProperties>
	{
		/// <summary>
		/// Number of objects held.
		/// </summary>
		internal int ShapeCount { get { return Count; } }

		/// <summary>
		/// Adds an object at the end.
		/// </summary>
		internal void AddShape(TShapeProperties shape)
		{
			Add(shape);
		}

		/// <summary>
		/// Position of the object in the sorted list, or the bitwise complement of the place it would go when it is not there.
		/// </summary>
		internal int FindShape(TShapeProperties shape, IComparer<TShapeProperties> comparer)
		{
			return BinarySearch(shape, comparer);
		}

		/// <summary>
		/// Inserts an object at index.
		/// </summary>
		internal void InsertShape(int index, TShapeProperties shape)
		{
			Insert(index, shape);
		}
	}
}
