/*
 * Stores one leading int and an optional int array, and exposes them together as a single
 * zero-based sequence whose length is NextMarker.
 */
namespace FlexCel.Pdf
{
	#region Private Classes
	internal struct BuilderBase
	{
		public readonly int LabelError;
		public readonly int[] EntryField;

		public BuilderBase(int IsAnsiClass)
		{
			LabelError = IsAnsiClass;
			EntryField = null;
		}

		public BuilderBase(int AsGuid, int[] SkipFinally)
		{
			LabelError = AsGuid;
			EntryField = SkipFinally;
		}

		public int NextMarker
		{
			get {
				if (EntryField == null) return 1;
				return 1 + EntryField.Length;
			}
		}

		/// <summary>
		/// Index 0 returns LabelError and index n returns EntryField[n-1], so valid indexes run
		/// from 0 to NextMarker-1.
		/// </summary>
		internal int PushAllWrapped(int PaddingFactor)
		{
			if (PaddingFactor == 0) return LabelError;
			return EntryField[PaddingFactor - 1];
		}

	}
	#endregion
}
