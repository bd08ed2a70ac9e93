using System.Collections.Generic;
#if (WPF)
using FlexCel.Xaml;
#else
using System.Drawing.Imaging;
#endif

namespace FlexCel.Report
{
	#region FrameData
	 
	internal class FrameData
	{
		public FrameData(int EndKey)
		{
			HasYOffset = new SortedList<int, int>();
			HasYOffset.Add(EndKey, 0);
		}

		public void PostUser(int ElseBlock, int ReplaceBanner, int ClassMap)
		{
			if (ClassMap == 0) return;

			int i;
			if (!HasYOffset.ContainsKey(ReplaceBanner + 1))
			{
				HasYOffset.Add(ReplaceBanner + 1, 0);
				i = HasYOffset.IndexOfKey(ReplaceBanner + 1);
				if (i > 0) HasYOffset[ReplaceBanner + 1] = HasYOffset.Values[i - 1];
			}

			int old;
			if (!HasYOffset.TryGetValue(ElseBlock, out old))
			{
				HasYOffset[ElseBlock] = 0;
				i = HasYOffset.IndexOfKey(ElseBlock);
				if (i > 0) HasYOffset[ElseBlock] = HasYOffset.Values[i - 1];
			}

			HasYOffset[ElseBlock] += ClassMap;
			int lastIndex = HasYOffset.IndexOfKey(ElseBlock);
			for (int index = lastIndex + 1; index < HasYOffset.Count; index++)
			{
				if (HasYOffset.Keys[index] > ReplaceBanner) break;

				HasYOffset[HasYOffset.Keys[index]] += ClassMap;
			}
		}

		public int EndBeginClear(int AsyncState)
		{
			if (HasYOffset.Count == 0) return 0;
			if (HasYOffset.Keys[0] > AsyncState) return 0;

			int result = HasYOffset.Values[0];
			for (int index = 1; index < HasYOffset.Count; index++)
			{
				int testValue = HasYOffset.Values[index];
				if (testValue > result && HasYOffset.Keys[index] <= AsyncState)
					result = testValue;
			}

			return result;
		}

		public int ForFolder(int InnerSelector)
		{
			return HasYOffset.Keys[InnerSelector];
		}

		public int CompilePrelude(int Updated)
		{
			return HasYOffset.Values[Updated];
		}

		public int Minute
		{
			get { return HasYOffset.Count; }
		}

		private SortedList<int,int> HasYOffset;
	} 
	#endregion
}
