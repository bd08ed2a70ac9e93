using System;
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Core
{
	/// <summary>
	/// Compares RTF runs by their first character.
	/// </summary>
	internal class _COR_IL_MAP : IComparer<TRTFRun>
	{
		#region IComparer<TRTFRun> Members

		/// <summary>
		/// Orders runs ascending by FirstChar. Both arguments must be non-null.
		/// </summary>
		public int Compare(TRTFRun OnFirstWrite, TRTFRun CreatingStream)
		{
			return OnFirstWrite.FirstChar.CompareTo(CreatingStream.FirstChar);
		}

		#endregion
	}
}
