using System;

#nullable disable
namespace FlexCel.Core
{
	/// <summary>
	/// A pair of matching brackets found by <see cref="CharacterInput"/>: the positions, inside the run
	/// being resolved, of the opening and the closing bracket. Pairs sort by their opening bracket.
	/// </summary>
	internal sealed class CSharpResolver : IComparable<CSharpResolver>
	{
		/// <summary>
		/// Position of the opening bracket.
		/// </summary>
		internal readonly int PromptTags;

		/// <summary>
		/// Position of the closing bracket.
		/// </summary>
		internal readonly int LogicalMask;

		internal CSharpResolver(int aOpener, int aCloser)
		{
			PromptTags = aOpener;
			LogicalMask = aCloser;
		}

		public int CompareTo(CSharpResolver other)
		{
			if (other == null) return 1;
			return PromptTags.CompareTo(other.PromptTags);
		}
	}
}
