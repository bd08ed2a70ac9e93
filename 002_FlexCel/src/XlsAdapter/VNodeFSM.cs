using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The index of the shapes of one drawing by name and by id, which object paths use: "@name" finds
	/// the shape of that name (when no other shape has it) and "|id" the shape of that id
	/// (BehaviorNode.FindMembers). A shape's options record (GotoOrigin) registers itself by name when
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
		private readonly Dictionary<string, List<GotoOrigin>> ByName = new Dictionary<string, List<GotoOrigin>>(StringComparer.OrdinalIgnoreCase);

		private readonly Dictionary<long, GotoOrigin> ById = new Dictionary<long, GotoOrigin>();

		/// <summary>
		/// Shapes registered before their id was known; they are indexed by id on the next lookup or removal.
		/// </summary>
		private readonly List<GotoOrigin> Pending = new List<GotoOrigin>();

		/// <summary>
		/// Indexes shape by its id, or keeps it until the id is known.
		/// </summary>
		internal void HashStream(GotoOrigin shape)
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
		internal void GitXdgConfig(GotoOrigin shape)
		{
			if (shape == null) return;
			string name = shape.r652fea2b3be94807ae4baba3a5836421;
			if (string.IsNullOrEmpty(name)) return;

			List<GotoOrigin> shapes;
			if (!ByName.TryGetValue(name, out shapes))
			{
				shapes = new List<GotoOrigin>();
				ByName.Add(name, shapes);
			}
			if (!shapes.Contains(shape)) shapes.Add(shape);
		}

		/// <summary>
		/// Takes shape out of the name index (before it is closed or renamed).
		/// </summary>
		internal void LookupLabel(GotoOrigin shape)
		{
			ResolvePending();
			if (shape == null) return;
			Pending.Remove(shape);
			string name = shape.r652fea2b3be94807ae4baba3a5836421;
			if (string.IsNullOrEmpty(name)) return;

			List<GotoOrigin> shapes;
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
		internal GotoOrigin GroupEndsWith(string name)
		{
			if (name == null) return null;
			List<GotoOrigin> shapes;
			if (!ByName.TryGetValue(name, out shapes) || shapes.Count != 1) return null;
			return shapes[0];
		}

		/// <summary>
		/// The shape whose id is written in text (as a path after "|" gives it), or null.
		/// </summary>
		internal GotoOrigin TryHandleCopy(string text)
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

		internal GotoOrigin BitwiseAndNot(long shapeId)
		{
			ResolvePending();
			GotoOrigin result;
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
