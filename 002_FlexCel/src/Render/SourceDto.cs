/*
 * Numbers clip entries for an SVG document. SetConstraints stores each distinct StageEntry once
 * and returns Prefix + "clip" and its 1-based number, such as "clip01". HadErrors and the 0-based
 * indexer expose the stored list.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class SourceDto
	{
		private string Prefix;
		/// <summary>
		/// Repeats are found by the dictionary's default key comparison of StageEntry. The values
		/// are 1-based numbers, so clip n is this[n - 1].
		/// </summary>
		private Dictionary<StageEntry, int> ClipIndexes = new Dictionary<StageEntry, int>();
		private List<StageEntry> Clips = new List<StageEntry>();

		internal SourceDto(string aPrefix)
		{
			if (aPrefix == null) this.Prefix = "";
			else Prefix = aPrefix;
		}

		internal string SetConstraints(StageEntry Clip)
		{
			int Index;
			if (ClipIndexes.TryGetValue(Clip, out Index))
				return SumOfQueries(Index);

			Clips.Add(Clip);
			ClipIndexes[Clip] = Clips.Count;
			return SumOfQueries(Clips.Count);
		}

		public string SumOfQueries(int Index)
		{
			return Prefix + "clip" + Index.ToString("00");
		}

		public int HadErrors
		{
			get { return Clips.Count; }
		}

		public StageEntry this[int Index]
		{
			get { return Clips[Index]; }
		}
	}
}
