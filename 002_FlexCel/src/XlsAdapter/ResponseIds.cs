using System;
#if !(MONOTOUCH || COREBUILD)
#endif


#if FULLYMANAGED
using FlexCel.Core;
#else
using System;
using FlexCel.Core;
#endif

namespace FlexCel.XlsAdapter
{
	class ResponseIds
	{
		TypeDefProps MethodDef;
		private readonly FilterItems ResponseBytes;
		private readonly OptionalOrder NotReady;

		private readonly FlexCel.Core.Artist PackageLength = new FlexCel.Core.Artist();
		uint RequiredIn20 = 0;

		internal ResponseIds()
		{
			ResponseBytes = new FilterItems();
			NotReady = new OptionalOrder();
		}

		internal OptionalOrder CreateDirs
		{
			get {return NotReady;}
		}

		internal void ToUTCTime(DirtyFlagMap TraceOutput)
		{			
            ResponseBytes.GetUserString(null, 0, TraceOutput.SubProperName, NotReady.NumberUpdated);
			NotReady.FindLoops(TraceOutput);
		}


		internal void FlattenImage(RenderStatus TextMarkers, BsonInfo FavoriteNumber)
		{
			NotReady.CompareLambda(TextMarkers, FavoriteNumber, 0);
		}

		internal void LongSize(BackingField SourceValue, InsertPosition AutoCrop)
		{
            NotReady.InitProperties(SourceValue, 0, AutoCrop);
		}


		internal void IsAccessible(RenderStatus DelegateToken, BsonInfo Successors, int SourceCodeLine)
		{
			if (SourceCodeLine >= NotReady.NumberUpdated || SourceCodeLine < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, SourceCodeLine, 0, NotReady.NumberUpdated -1);

			NotReady[SourceCodeLine].IsMinima(DelegateToken, Successors, 0);
		}

		internal long EqualsTest()
		{
			return NotReady.LoggedInUser;
		}

		internal long Transition(int UseConfigLocal)
		{
			if (UseConfigLocal >= NotReady.NumberUpdated || UseConfigLocal < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, UseConfigLocal, 0, NotReady.NumberUpdated -1);

			return NotReady[UseConfigLocal].OnEndRequest();
		}

		internal void CreateWorkItem(int OrderedNodes, int IsGranted, string DoubleN)
		{
			CreateLocation();
			
			if (PackageLength.Count > 0)
			{
			    RequiredIn20++;
				PackageLength.Insert(OrderedNodes, RequiredIn20);
				if (PackageLength.Count > 4112 || RequiredIn20 > 65534) //Linesize must not be >= 2^16
				{
					PackageLength.Clear();
					RequiredIn20 = 0;
				}
			}

			String OldFormula = ResponseBytes.TestPrecision(NotReady, OrderedNodes, DoubleN, OrderedNodes);
			NotReady.ReadTypes(OrderedNodes, new DirtyFlagMap(0, IsGranted, OldFormula));
		}

		internal void RegisterRef(int IsSecure)
		{
			CreateLocation();
			if (PackageLength.Count > 0)
				PackageLength.RemoveAt(IsSecure);

			ResponseBytes.TagSelector(NotReady.Logical3(IsSecure), NotReady, IsSecure);
			NotReady.TestDistinctE(IsSecure);
		}

		internal FilterItems WasProcessed
		{
			get {return ResponseBytes;}
		}

		internal void CanSerialize(SparkleFetcher ByteValue)
		{
			TypeDefProps.GetViewFolder(ref MethodDef, ByteValue);
		}

		private void CreateLocation()
		{
            if (PackageLength.Count != CreateDirs.NumberUpdated)
				PackageLength.Clear();
		}

		internal void WithCookie(MyWrapper NavigateToData)
		{
			RequiredIn20 = 0;
            for (int Row = 0; Row < NavigateToData.TextConvert.Length; Row += 2)
			{
                uint RowDir = (uint)NavigateToData.TextConvert.RunAndWait(Row);
				if (RowDir <= 0)
				{
					RequiredIn20 = 0;
					PackageLength.Clear();
					return;
				}
				PackageLength.Add(RowDir);
			    if (RowDir > RequiredIn20)
			        RequiredIn20 = RowDir;
			}
		}

		internal void CreateGlobal(uint MatcherNames)
		{
			PackageLength.Add((uint)MatcherNames);
			if (MatcherNames > RequiredIn20)
			    RequiredIn20 = MatcherNames;
		}

		internal long ProcessEnum()
		{
			CreateLocation();
			if (PackageLength.Count > 4112 || PackageLength.Count != NotReady.NumberUpdated) return 0;
			return 4 + 2 * PackageLength.Count;
		}

		internal int VerifyReplace(int Protected)
		{
			CreateLocation();
            if (Protected >= PackageLength.Count) return Protected + 1;
			return (int)PackageLength[Protected];
		}

		internal void ImportRuleSet(RenderStatus Keyboard)
		{
			CreateLocation();
			if (PackageLength.Count > 4112 || PackageLength.Count != NotReady.NumberUpdated) return;

			Keyboard.ParseComment(317, (ushort)(2 * PackageLength.Count));
			for (int t = 0; t < PackageLength.Count; t++)
				Keyboard.CalcChunkNum((ushort)PackageLength[t]);
		}
	}
}
