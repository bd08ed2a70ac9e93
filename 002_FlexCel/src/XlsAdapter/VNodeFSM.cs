using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The index of the shapes of one drawing by name and by id, which object paths use: "@name" finds
	/// the shape of that name (when no other shape has it) and "|id" the shape of that id
	/// (TDrawingObjectPath.FindMembers). A shape's options record (TShapeOptionsRecord) registers itself by name when
	/// its name is loaded or set, and by id when its shape record is known; it leaves the index when it
	/// is closed or renamed. This is the index the xlsx side keeps in CharSerializer, for the records of
	/// an xls drawing.
	/// </summary>
	internal class VNodeFSM
	{
		/// <summary>
		/// Shapes by name. Names compare ignoring case; shapes that share a name are chained after the
		/// first one added.
		/// </summary>
		private readonly Dictionary<string, List<TShapeOptionsRecord>> ByName = new Dictionary<string, List<TShapeOptionsRecord>>(StringComparer.OrdinalIgnoreCase);

		private readonly Dictionary<long, TShapeOptionsRecord> ById = new Dictionary<long, TShapeOptionsRecord>();

		/// <summary>
		/// Shapes registered before their id was known; they are indexed by id on the next lookup or removal.
		/// </summary>
		private readonly List<TShapeOptionsRecord> Pending = new List<TShapeOptionsRecord>();

		/// <summary>
		/// Indexes shape by its id, or keeps it until the id is known.
		/// </summary>
		internal void HashStream(TShapeOptionsRecord shape)
		{
			if (shape == null) return;
			long id = shape.GetMaxOf();
			if (id < 0)
			{
				if (!Pending.Contains(shape)) Pending.Add(shape);
				return;
			}
			ById[id] = shape;
		}

		/// <summary>
		/// Indexes shape by its name. A shape without a name is not indexed.
		/// </summary>
		internal void GitXdgConfig(TShapeOptionsRecord shape)
		{
			if (shape == null) return;
			string name = shape.r652fea2b3be94807ae4baba3a5836421;
			if (string.IsNullOrEmpty(name)) return;

			List<TShapeOptionsRecord> shapes;
			if (!ByName.TryGetValue(name, out shapes))
			{
				shapes = new List<TShapeOptionsRecord>();
				ByName.Add(name, shapes);
			}
			if (!shapes.Contains(shape)) shapes.Add(shape);
		}

		/// <summary>
		/// Takes shape out of the name index (before it is closed or renamed).
		/// </summary>
		internal void LookupLabel(TShapeOptionsRecord shape)
		{
			ResolvePending();
			if (shape == null) return;
			Pending.Remove(shape);
			string name = shape.r652fea2b3be94807ae4baba3a5836421;
			if (string.IsNullOrEmpty(name)) return;

			List<TShapeOptionsRecord> shapes;
			if (!ByName.TryGetValue(name, out shapes)) return;
			shapes.Remove(shape);
			if (shapes.Count == 0) ByName.Remove(name);
		}

		/// <summary>
		/// Takes the shape with this id out of the id index (when its shape record is closed).
		/// </summary>
		internal void Export(long shapeId)
		{
			ResolvePending();
			ById.Remove(shapeId);
		}

		/// <summary>
		/// The shape of this name, or null when no shape or more than one has it.
		/// </summary>
		internal TShapeOptionsRecord GroupEndsWith(string name)
		{
			if (name == null) return null;
			List<TShapeOptionsRecord> shapes;
			if (!ByName.TryGetValue(name, out shapes) || shapes.Count != 1) return null;
			return shapes[0];
		}

		/// <summary>
		/// The shape whose id is written in text (as a path after "|" gives it), or null.
		/// </summary>
		internal TShapeOptionsRecord TryHandleCopy(string text)
		{
			long id;
			if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id)) return null;
			return BitwiseAndNot(id);
		}

		/// <summary>
		/// The shape of this id, or null.
		/// </summary>
		/// <summary>
		/// The ids of the shapes indexed, in ascending order.
		/// </summary>
		internal long[] ShapeIds()
		{
			ResolvePending();
			long[] result = new long[ById.Count];
			ById.Keys.CopyTo(result, 0);
			Array.Sort(result);
			return result;
		}

		internal TShapeOptionsRecord BitwiseAndNot(long shapeId)
		{
			ResolvePending();
			TShapeOptionsRecord result;
			if (!ById.TryGetValue(shapeId, out result)) return null;
			return result;
		}

		private void ResolvePending()
		{
			if (Pending.Count == 0) return;
			for (int i = Pending.Count - 1; i >= 0; i--)
			{
				long id = Pending[i].GetMaxOf();
				if (id < 0) continue;
				ById[id] = Pending[i];
				Pending.RemoveAt(i);
			}
		}
	}
}
