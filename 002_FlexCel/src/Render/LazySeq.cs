/*
 * Holds two flags set by the constructor and jagged point arrays that start null.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct LazySeq
	{
		internal bool Ldloca;
		internal bool ResolvedEvents;
		internal bool[] NameOnly;
		internal TPointF[][] XamlNamespace;

		internal LazySeq(bool ValueInt, bool SnapshotTime)
		{
			NameOnly = null;
			this.Ldloca = ValueInt;
			this.ResolvedEvents = SnapshotTime;
			XamlNamespace = null;
		}

		/// <summary>
		/// True only when some inner point array exists and has an element; a null outer array, or
		/// inner arrays all null or empty, give false.
		/// </summary>
		internal bool Replace3()
		{
			if (XamlNamespace == null) return false;
			for (int i = 0; i < XamlNamespace.Length; i++)
			{
				if (XamlNamespace[i] != null && XamlNamespace[i].Length > 0) return true;
			}

			return false;
		}
	}
}
