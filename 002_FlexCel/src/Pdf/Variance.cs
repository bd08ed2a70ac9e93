/*
 * Gathers a PDF object's resources into sorted, duplicate-free lists and a keyed ListReader, and
 * HasBounds then writes them all after the ResourcesName token. Each add method keeps its list in
 * sorted order whatever order items arrive in. Items added after HasBounds are not part of that
 * write.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class Variance
    {
        public void WordBoundary6(string DeclaredKeys, TValueRecord CharValue)
        {
			// Stores the value by indexer under DeclaredKeys; the whole ListReader goes to
			// TestIntersect when writing.
			WhereCriteria[DeclaredKeys] = CharValue;
        }

        List<MiniWeb> StartColumn = new List<MiniWeb>();
        internal void ScanChildren(MiniWeb RawOptions)
        {
			// A null comparer means Comparer<MiniWeb>.Default. A negative result is the complement
			// of the insertion point: with [A, C], adding B returns ~1, so B goes in at index 1.
			// An equal item returns a non-negative index and is skipped.
			int IdxOid = this.StartColumn.BinarySearch(0, this.StartColumn.Count, RawOptions, null);
			if (IdxOid < 0) this.StartColumn.Insert(~IdxOid, RawOptions);
        }

        List<OuterSource> LocationResult = new List<OuterSource>();
        internal void AssertHelper(OuterSource PropertyName)
        {
			// This uses the same sorted insert with no duplicates as ScanChildren, and the add
			// methods below repeat it for their own lists.
			int idxName = this.LocationResult.BinarySearch(0, this.LocationResult.Count, PropertyName, null);
			if (idxName < 0) this.LocationResult.Insert(~idxName, PropertyName);
        }

        List<SimpleAssign> FieldInits = new List<SimpleAssign>();
        internal void FindRelated(SimpleAssign BaseURI)
        {
            int IdxOid = this.FieldInits.BinarySearch(0, this.FieldInits.Count, BaseURI, null);
            if (IdxOid < 0) this.FieldInits.Insert(~IdxOid, BaseURI);
        }

        List<Printf> CompletionData = new List<Printf>();
        internal void DeleteFromSEL(Printf CallbackUrl)
        {
            int IdxOid = this.CompletionData.BinarySearch(0, this.CompletionData.Count, CallbackUrl, null);
            if (IdxOid < 0) this.CompletionData.Insert(~IdxOid, CallbackUrl);
        }

        List<MiniObject> ReceivingSpeed = new List<MiniObject>();
        internal void InitAttributes(MiniObject TryBlock)
        {
            int IdxOid = this.ReceivingSpeed.BinarySearch(0, this.ReceivingSpeed.Count, TryBlock, null);
            if (IdxOid < 0) this.ReceivingSpeed.Insert(~IdxOid, TryBlock);
        }

        List<Facebook> Javascript = new List<Facebook>();
        internal void PutPageImpl(Facebook CacheDecorator)
        {
            int IdxOid = this.Javascript.BinarySearch(0, this.Javascript.Count, CacheDecorator, null);
            if (IdxOid < 0) this.Javascript.Insert(~IdxOid, CacheDecorator);
        }

        /// <summary>
        /// Writes the resources name, then each collection between AddProfile and AsInt32Test.
        /// IsBsonSymbol is passed by reference only to ApplyNavigator, which gets three of the
        /// lists together.
        /// </summary>
        internal void HasBounds(Factory SourceContext, NewLineType IsSharedKey, ref int IsBsonSymbol)
        {
			SimpleNode.QueryWithJoin(SourceContext, ParameterUtils.GenLocal(TPdfToken.ResourcesName));

			PathIsAbsolute.AddProfile(SourceContext);

            EmittedEvent.TestIntersect(SourceContext, IsSharedKey, this.WhereCriteria);
            EmittedEvent.WriteNewEpoch(SourceContext, IsSharedKey, this.StartColumn);
            EmittedEvent.ApplyNavigator(SourceContext, IsSharedKey, this.LocationResult, this.FieldInits, this.CompletionData, ref IsBsonSymbol);
            EmittedEvent.IsInReplace2(SourceContext, IsSharedKey, this.Javascript);
			

			PathIsAbsolute.AsInt32Test(SourceContext);
        }
        /// <summary>
        /// Field initializers run before any constructor, so this exists before WordBoundary6 is
        /// called even though it is declared last.
        /// </summary>
        private ListReader WhereCriteria = new ListReader();
    }
}
