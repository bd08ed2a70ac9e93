using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A guide formula of three operands (such as "*/", "+-", "+/", "?:", "mod" or "pin"): the first two as in
	/// <see cref="ScopeProps"/>, the third in <see cref="TheAction"/>.
	/// </summary>
	internal abstract class ParentSource: ScopeProps
	{
		internal TFChunkManager TheAction;

		internal ParentSource(TFChunkManager first, TFChunkManager second, TFChunkManager third)
			: base(first, second)
		{
			TheAction = third;
		}

		public override string ToString()
		{
			return GetType().Name + '{' + Typearg.ToString() + ", " + PageBlobValue.ToString() + ", " + TheAction.ToString() + '}';
		}

		internal override string TryParse()
		{
			return base.TryParse() + ' ' + TheAction.OnInlineBranch();
		}

		public override bool Equals(object obj)
		{
			ParentSource other = obj as ParentSource;
			if (other == null) return false;
			if (!Object.Equals(Typearg, other.Typearg)) return false;
			if (!Object.Equals(PageBlobValue, other.PageBlobValue)) return false;
			if (!Object.Equals(TheAction, other.TheAction)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return HashCombiner.ValidateFloat(new object[] { Typearg, PageBlobValue, TheAction });
		}

		/// <summary>
		/// Makes the same formula over the operands as they stand in <paramref name="nodes"/> (see TFChunkManager.UnsetPrelight).
		/// </summary>
		public T SaveList<T>(Func<TFChunkManager, TFChunkManager, TFChunkManager, T> create, TShapeGeometry nodes) where T: ParentSource
		{
			return create(Typearg.UnsetPrelight(nodes), PageBlobValue.UnsetPrelight(nodes), TheAction.UnsetPrelight(nodes));
		}
	}
}
