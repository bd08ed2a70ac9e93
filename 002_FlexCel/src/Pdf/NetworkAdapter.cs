#region Using directives

using System;
using System.Collections.Generic;
#if (MONOTOUCH || COCOA)
using MonoTouch.CoreGraphics;
#else
#endif
using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
	internal class GoToStatement	
	{
		internal Dictionary<int, int> ForceDescr = new Dictionary<int, int>();
		internal int[] CreateFunction()
		{
			int[] Result = new int[ForceDescr.Count];
			foreach (int i in ForceDescr.Keys)
			{
				Result[ForceDescr[i]] = i;
			}

			return Result;
		}
		
		internal bool RewriteMethod(int SpaRoom4)
		{
			return ForceDescr.ContainsKey(SpaRoom4);
		}
		
		public int BaseClassMap
		{
			get
			{
				return ForceDescr.Count;
			}
		}
		
		internal bool Grouping1(int MessageLog, out int Locale)
		{
			return ForceDescr.TryGetValue(MessageLog, out Locale);			
		}

		internal void ShouldMatch(int IsConstrained, int EndPointIndex)
		{
			ForceDescr.Add(IsConstrained, EndPointIndex);
		}

		internal void ReturnWorkItem(int ElementTrie, int CanSeek, ProfilingLevel Encyclopedia)
		{
			ShouldMatch(ElementTrie, CanSeek);
			OptionalMap.Equality4(CanSeek, Encyclopedia);
		}

		internal int LastLine()
		{
			int TransferResult = 0;
			foreach (int j in ForceDescr.Keys)
			{
				if (j > TransferResult) TransferResult = j;
			}

			return TransferResult;
		}

		internal ContentType OptionalMap = new ContentType();

		internal void VerifyISeqCons(FlexCel.Core.Factory InternalTcpIp)
		{
			foreach (int i in ForceDescr.Keys)
			{
				InternalTcpIp.Add(checked((UInt32)i));
			}
		}

	}

	internal class LeafDimVar
	{
		internal readonly TUIColor Rsclean;
		internal readonly RatioOps SqlDbType;
		internal readonly TUIHatchStyle Acquired;
		internal readonly TUIColor OPERATOR;
		internal readonly double ComErrorMask;
		internal readonly TUIDashStyle ConfirmYes;
		internal readonly TLineCap JsonType;
		internal readonly TLineJoin PageBlobValue;
		internal readonly double EndsWith;
		internal double[] NoWatiN;

		internal LeafDimVar(TUIColor OptionTwo, RatioOps Artist, TUIHatchStyle SizeOnDisk, TUIColor NestedDocument, double Venues, TUIDashStyle EnergyOffset, TLineCap CanceledText, TLineJoin IsBsonArray, double MessageCount, double[] IsTopLevel)
		{
			Rsclean = OptionTwo;
			Acquired = SizeOnDisk;
			OPERATOR = NestedDocument;
			ComErrorMask = Venues;
			SqlDbType = Artist;
			ConfirmYes = EnergyOffset;
			JsonType = CanceledText;
			PageBlobValue = IsBsonArray;
			EndsWith = MessageCount;
			NoWatiN = (double[])IsTopLevel.Clone();
		}
	}

}
