/*
 * Collects the resources a content stream uses: one keyed table plus six sorted lists of objects
 * such as images and patterns. Each add method keeps its list sorted and skips an item that
 * compares equal to one already present, so identical images or patterns collapse into a single
 * entry. IsKnownType then writes the Resources dictionary, with LeafIndex writing each group in
 * turn.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class MethodPattern
	{
		private readonly MvxConsoleView ImportNothing;
		private readonly List<Registrations> Modulus;
		private readonly List<ReliefData> Jersey;
		private readonly List<ActionCall> IGNORE;
		private readonly List<ViewModel1> GlobalMsgId;
		private readonly List<Future> PrefixAlias;
		private readonly List<TokenReader> FailureMode;

		public MethodPattern()
		{
			ImportNothing = new MvxConsoleView();

			Modulus = new List<Registrations>();
			Jersey = new List<ReliefData>();
			IGNORE = new List<ActionCall>();
			GlobalMsgId = new List<ViewModel1>();
			PrefixAlias = new List<Future>();
			FailureMode = new List<TokenReader>();
		}

		public void AutoDetect(string MyAmbrosia, QueryOptions TopLeftPoint)
		{
			// This is an indexer assignment, so a repeated key replaces the earlier value.
			ImportNothing[MyAmbrosia] = TopLeftPoint;
		}

		internal void GetEventProps(Registrations OtherGuid)
		{
			// A null comparer means Comparer<T>.Default, which relies on the items' CompareTo. A
			// negative result is the complement of the insertion point: -3 inserts at index 2.
			int i = Modulus.BinarySearch(0, Modulus.Count, OtherGuid, null);
			if (i < 0) { Modulus.Insert(~i, OtherGuid); }
		}

		internal void Setter(ReliefData PrimaryColor)
		{
			int i = Jersey.BinarySearch(0, Jersey.Count, PrimaryColor, null);
			if (i < 0) { Jersey.Insert(~i, PrimaryColor); }
		}

		internal void ToCSharp(ActionCall Unsafe)
		{
			int i = IGNORE.BinarySearch(0, IGNORE.Count, Unsafe, null);
			if (i < 0) { IGNORE.Insert(~i, Unsafe); }
		}

		internal void TestTearDown(ViewModel1 Detector)
		{
			int i = GlobalMsgId.BinarySearch(0, GlobalMsgId.Count, Detector, null);
			if (i < 0) { GlobalMsgId.Insert(~i, Detector); }
		}

		internal void AppendPolygon(TokenReader RowKey)
		{
			int i = FailureMode.BinarySearch(0, FailureMode.Count, RowKey, null);
			if (i < 0) { FailureMode.Insert(~i, RowKey); }
		}

		internal void HandleEvent(Future SafePaths)
		{
			int i = PrefixAlias.BinarySearch(0, PrefixAlias.Count, SafePaths, null);
			if (i < 0) { PrefixAlias.Insert(~i, SafePaths); }
		}

		internal void IsKnownType(ResolveFlags DebuggeeState, SetChannel Dispatcher, ref int BirthdayDate)
		{
			BadJob2.PushBack(DebuggeeState, ObjectPool.TryRemoveRule(TPdfToken.ResourcesName));
			BadJob2.IsNextToMargin(DebuggeeState);
			LeafIndex.AddNewEntry(DebuggeeState, Dispatcher, ImportNothing);
			LeafIndex.Pluralize(DebuggeeState, Dispatcher, Modulus);
			// BirthdayDate is passed by reference, so any change LeafIndex makes to it reaches the
			// caller.
			LeafIndex.GetScriptSite(DebuggeeState, Dispatcher, Jersey, IGNORE, GlobalMsgId, ref BirthdayDate);
			LeafIndex.GetParentPanel(DebuggeeState, Dispatcher, FailureMode);
			BadJob2.OnReconnecting(DebuggeeState);
		}

	}
}
