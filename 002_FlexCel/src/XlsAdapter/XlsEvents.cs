/*
 * Fans notifications out to a list of PatternHelper listeners and merges a list of V2Loader
 * entries. ReloadBehavior gets a ContentTypes and a CssFixture at construction. Every call on it
 * except TestConcat goes to the ContentTypes, which repeats the call on each listed PatternHelper
 * from index 0 up. JobsPaused is the one query, and it stops at the first CanResolve that returns
 * true. TestConcat asks the CssFixture to fold its entries together through OnRestore.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Axis;

namespace FlexCel.XlsAdapter
{
	internal class ReloadBehavior: OptionalOrder
	{
        internal readonly ContentTypes PaymentDaoMock;
		internal readonly CssFixture BlockMD5;
        internal ReloadBehavior(ContentTypes OriginalItems, CssFixture TargetPath) : base() { PaymentDaoMock = OriginalItems; BlockMD5 = TargetPath; }
		internal void MethodCalls(){PaymentDaoMock.HashPassword();}
		internal void EndGetMessage(int SegmentCount, int ParentControl, CreateBug LuisServiceIds){PaymentDaoMock.TestGreyscale(SegmentCount, ParentControl, LuisServiceIds);}
		internal void IsSimpleWord(TXlsCellRange SelectLambda, int LineContent, int FunctionToken, CreateBug AsDouble){PaymentDaoMock.AsyncContinue(SelectLambda, LineContent, FunctionToken, AsDouble);}
		internal void GetGetter(TXlsCellRange AddDupTask, int CurrentTokens, int ShowLines, CreateBug Translator){PaymentDaoMock.RenameArea(AddDupTask, CurrentTokens, ShowLines, Translator);}
		internal void ForceSync(string IsCovariant, string AccessorFirst){PaymentDaoMock.IAmSomeMethod(IsCovariant, AccessorFirst);}
		internal void XMLBody(CreateBug Border){PaymentDaoMock.LongFromYaml(Border);}
		internal bool JobsPaused(){return PaymentDaoMock.TestEmptyArray();}
		internal void GetFormat(UsageProcessor AStringArray){PaymentDaoMock.ThenHasSingle(AStringArray);}
		internal void TestConcat() { BlockMD5.OnRestore(); }
	}

	internal class ContentTypes
	{
        /// <summary>
        /// Holds the listeners in the order they were added; every broadcast below walks it from
        /// index 0 upward, and an object added twice is visited once per occurrence.
        /// </summary>
        protected readonly List<PatternHelper> IsFistNonWs;        
		
		internal ContentTypes()
		{
            IsFistNonWs = new List<PatternHelper>();
		}
        
        internal void UnsafeCode(PatternHelper Hierarchical)
        {
            IsFistNonWs.Add(Hierarchical);
        }
        
        internal void DeleteDB(PatternHelper ServerVersion)
		{
			// List.Remove drops only the first matching entry and does nothing when the object is
			// not in the list.
			IsFistNonWs.Remove(ServerVersion);
		}
		
		protected void MoveCaretDown2(PatternHelper Expando, int ModifierTokens)
		{			
			// Replaces in place, so the new listener keeps the old one's position in broadcast
			// order; an index outside 0..PackageId-1 throws ArgumentOutOfRangeException.
			IsFistNonWs[ModifierTokens] = Expando;
		}
		
		internal PatternHelper this[int IsInDesignTime]
		{
			get {return IsFistNonWs[IsInDesignTime];} 			
			set {MoveCaretDown2(value, IsInDesignTime);} 
		}
	
		internal int PackageId
		{
			get {return IsFistNonWs.Count;}
		}
       
		
		internal void HashPassword()
		{
			// PackageId is read again on each pass, so a listener that adds to this list during
			// the call is also visited in the same loop.
			for (int i = 0; i < PackageId; i++)
				IsFistNonWs[i].PrimitiveInt();
		}
		
		internal void TestGreyscale(int IsLocked, int ElementNames, CreateBug OriginalName)
		{
			for (int i = 0; i < PackageId; i++)
				IsFistNonWs[i].FromHsv(IsLocked, ElementNames, OriginalName);
		}
		
		internal void AsyncContinue(TXlsCellRange StepExpression, int Slider, int BindableWidth, CreateBug FileID)
		{
			for (int i = 0; i < PackageId; i++)
				IsFistNonWs[i].PeekOrDefault(StepExpression, Slider, BindableWidth, FileID);
		}

		internal void RenameArea(TXlsCellRange TheInt2, int LocationsBag, int Editing, CreateBug HasError)
		{
			for (int i = 0; i < PackageId; i++)
				IsFistNonWs[i].TryRemoveRule(TheInt2, LocationsBag, Editing, HasError);
		}

		internal void IAmSomeMethod(string GeneratedCss, string FieldCount)
		{
			for (int i = 0; i < PackageId; i++)
				IsFistNonWs[i].Enqueue(GeneratedCss, FieldCount);
		}

		internal void LongFromYaml(CreateBug IsVerbatim)
		{
			for (int i = 0; i < PackageId; i++)
				IsFistNonWs[i].GenerateTime(IsVerbatim);
		}

		internal bool TestEmptyArray()
		{
			for (int i = 0; i < PackageId; i++)
			{
				// Stops at the first listener whose CanResolve is true, so later listeners are not
				// asked; an empty list gives false.
				if (IsFistNonWs[i].CanResolve())
					return true;
			}

			return false;
		}

		internal void ThenHasSingle(UsageProcessor InputItems)
		{
			for (int i = 0; i < PackageId; i++)
				IsFistNonWs[i].OpenUndoGroup(InputItems);
		}
	}

	internal class CssFixture
	{
        protected readonly List<V2Loader> SettingList;
        
        internal CssFixture()
		{
            SettingList = new List<V2Loader>();
		}
        
        internal void QnATests(V2Loader TravelTime)
        {
            SettingList.Add(TravelTime);
        }
        
        internal void SetMetaInfo(V2Loader ChunkNumber)
		{
			SettingList.Remove(ChunkNumber);
		}
		
		protected void EvaluateNode(V2Loader CellEditor, int AccountKey)
		{
			SettingList[AccountKey] = CellEditor;
		}
		
		internal V2Loader this[int Value4]
		{			
			get {return SettingList[Value4];} 			
			set {EvaluateNode(value, Value4);} 
		}
		
		internal int Permissions
		{
			get {return SettingList.Count;}
		}

		public void OnRestore()
		{
			// Runs backwards so that RemoveAt(i) does not shift the items still to be visited. An
			// item whose target index is in range and not its own is merged into that target and
			// then removed.
			V2Loader[] all = SettingList.ToArray();
			for (int i = all.Length - 1; i >= 0; i--)
			{
				// VisitIndented gives the index of the entry this one is folded into; a negative
				// value, a value past the snapshot's end or the entry's own index leaves it in
				// place.
				int it = all[i].VisitIndented();
				if (it >= 0 && it < all.Length && it != i)
				{
					// With three entries where entry 2 reports 0, entry 2 is folded into entry 0
					// and removed, and entries 0 and 1 keep their indices in both the snapshot and
					// the list.
					all[it].ShiftRightTest(all[i]);
					SettingList.RemoveAt(i);
				}
            }
        }
    }
}
