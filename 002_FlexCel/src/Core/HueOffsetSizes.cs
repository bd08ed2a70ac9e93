/*
 * Keeps a list of SimpleFunction records and derives one total from its last entry.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Core
{
	#region SizeList
	
	internal struct SimpleFunction
	{
		public int OriginalMargin;
		public ProactiveModel Phrase;
		public int ParentModule;

		public SimpleFunction(int ReallyCall, ProactiveModel CountOption, int ConvertTime)
		{
			OriginalMargin = ReallyCall;
			Phrase = CountOption;
			ParentModule = ConvertTime;
		}

		
	}

	internal sealed class ScreenBlendOp: List<SimpleFunction>
	{

		public int PersistCommit
		{
			get
			{
				// Adds 4 per entry to the last entry's ParentModule, e.g. three entries ending at
				// 10 give 22; checked arithmetic throws on overflow, and an empty list gives 0.
				if (Count > 0) return checked(this[Count - 1].ParentModule + 4 * Count);
				return 0;
			}
		}


		public ScreenBlendOp()
		{
		}
	}
	#endregion
}
