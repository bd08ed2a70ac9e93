/*
 * Collects the objects a PDF resources dictionary needs and writes them out in one pass. Six add
 * methods each keep one list sorted by the element type's default comparer and insert an item only
 * when no equal item is already there. SetLoadedEvent instead stores its entry under a string key.
 * SplitLines writes the resources name, opens a dictionary, hands the collected entries to the
 * TcpAuthRequest writers and then closes the dictionary.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace FlexCel.Pdf
{
	internal class AppSettings
	{
        public void SetLoadedEvent(string BehaviorType, IdMap0 AcceptLanguage)
		{
			// The entry goes through the keyed store's indexer rather than a sorted list.
			GlobalMsgId[BehaviorType] = AcceptLanguage;
		}

		internal void GetProcessID(Migrator LocationImage)
		{
			// With a null comparer, BinarySearch uses Comparer<Migrator>.Default. A negative
			// result is the complement of the slot where the item belongs, so inserting at ~index
			// keeps the list sorted. For example, searching [a, c] for b returns ~1, and b lands
			// at index 1. An equal item already present gives a non-negative index and is skipped.
			int index = Edges.BinarySearch(0, Edges.Count, LocationImage, null);
			if (index < 0)
				Edges.Insert(~index, LocationImage);
		}

		internal void ImportAssembly(DockDelegate NewToken)
		{
			int index = LuisActions.BinarySearch(0, LuisActions.Count, NewToken, null);
			if (index < 0)
				LuisActions.Insert(~index, NewToken);
		}

		internal void UpdateInfo(Panorama ImageId)
		{
			int index = LayoutTurkishF.BinarySearch(0, LayoutTurkishF.Count, ImageId, null);
			if (index < 0)
				LayoutTurkishF.Insert(~index, ImageId);
		}

		internal void FromJsonBytes(ListItemFields OpenDocuments)
		{
			int index = UserDefined.BinarySearch(0, UserDefined.Count, OpenDocuments, null);
			if (index < 0)
				UserDefined.Insert(~index, OpenDocuments);
		}

		internal void AsComplete(JsonCodec QuotedValue)
		{
			int index = TwoBytesOpCode.BinarySearch(0, TwoBytesOpCode.Count, QuotedValue, null);
			if (index < 0)
				TwoBytesOpCode.Insert(~index, QuotedValue);
		}

		internal void FindInContext(PushNegation TraceEventType)
		{
			int index = AutoLoggerName.BinarySearch(0, AutoLoggerName.Count, TraceEventType, null);
			if (index < 0)
				AutoLoggerName.Insert(~index, TraceEventType);
		}

		internal void SplitLines(MD5Wrapper BuiltinType, NilExpr Uptime, ref int CurrentContent)
		{
			// The resources name is written before the dictionary opens, so the dictionary that
			// follows is its value.
			HttpBootstrap.ToTimeSpan(BuiltinType, TPdfToken.ResourcesName.ParseUnicode());
			HttpBootstrap.TryGetByFirst(BuiltinType);
			TcpAuthRequest.MessageEvent(BuiltinType, Uptime, GlobalMsgId);
			TcpAuthRequest.JobResumed(BuiltinType, Uptime, Edges);
			// CurrentContent is passed by reference, so FormatValue can change the caller's
			// counter.
			TcpAuthRequest.FormatValue(BuiltinType, Uptime, LuisActions, LayoutTurkishF, UserDefined, ref CurrentContent);
			TcpAuthRequest.EventPublished(BuiltinType, Uptime, TwoBytesOpCode);
			HttpBootstrap.RollbackTo(BuiltinType);
		}

		/// <summary>
		/// Keyed store filled by SetLoadedEvent and passed to MessageEvent.
		/// </summary>
		readonly CorSymAddrKind GlobalMsgId = new CorSymAddrKind();

		/// <summary>
		/// Each list stays sorted and free of duplicates through its own add method.
		/// </summary>
		readonly List<Migrator> Edges = new List<Migrator>();
		readonly List<DockDelegate> LuisActions = new List<DockDelegate>();

		readonly List<Panorama> LayoutTurkishF = new List<Panorama>();
		readonly List<ListItemFields> UserDefined = new List<ListItemFields>();
		readonly List<PushNegation> AutoLoggerName = new List<PushNegation>();
		readonly List<JsonCodec> TwoBytesOpCode = new List<JsonCodec>();
	}
}
