/*
 * Keeps ServiceImage items in an EmbedLevel list and looks them up by DefaultFlags through a
 * dictionary that is filled lazily. MemStream counts the items already in the dictionary.
 * HandleDragOver indexes only the items appended since its last call, and does so under a lock.
 * GenProtoFull takes an item out of both the list and the dictionary. The other methods hand their
 * arguments to each item's ParentGroup or to the list's broadcast methods.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region LoggingFeature

	internal class LoggingFeature
	{
		private readonly EmbedLevel<ServiceImage> IsFistNonWs;
		private Dictionary<int, ServiceImage> CexTryCount;
		/// <summary>
		/// Number of leading list items already copied into CexTryCount.
		/// </summary>
		private int MemStream;
		private readonly Lock MyEvent = new Lock();

		#region Constructors
		#region const
		internal LoggingFeature()
		{
			IsFistNonWs = new EmbedLevel<ServiceImage>();
		}
		#endregion const
		#endregion //Constructors

		#region Helpers
		internal void TestFalseTrue(ServiceImage IsMethodOwned)
		{
			IsFistNonWs.WriteLeb128(IsMethodOwned);
		}

		internal void TestLength8()
		{
			for (int i = 0; i < IsFistNonWs.ScopeVariables; i++)
			{
				IsFistNonWs[i].ParentGroup.RenderZoomIn();
			}
		}

		internal void OnActionRedone(HorzJoinRec InitialValue)
		{
			for (int i = 0; i < IsFistNonWs.ScopeVariables; i++)
			{
				IsFistNonWs[i].ParentGroup.GetSpans5(InitialValue);
			}
		}

		internal void VisitPredicate(TrackedSegment CopyMerged)
		{
			for (int i = 0; i < IsFistNonWs.ScopeVariables; i++)
			{
				IsFistNonWs[i].ParentGroup.CompareFloat(CopyMerged);
			}
		}

		#endregion

		#region Properties

		public int LogOnText { get { return IsFistNonWs.ScopeVariables; } }
		#endregion //properties
		internal void GetMinSize(TXlsCellRange IsSharedKey, int DefaultIntent, int OptionalList, HorzJoinRec Frames, bool Discount)
		{
			IsFistNonWs.OnScriptError(IsSharedKey, DefaultIntent, OptionalList, Frames, Discount);
		}

		internal void ValidState(TXlsCellRange SomeCoolValues, int GetSnapshot, int Printer, HorzJoinRec BlobName)
		{
			IsFistNonWs.CheckTarget(SomeCoolValues, GetSnapshot, Printer, BlobName);
		}

		internal void AddNewLayer(string PackingJsFile, string NumberOfFiles)
		{
			IsFistNonWs.ResetTimer(PackingJsFile, NumberOfFiles);
		}

		internal void GenProtoFull(ServiceImage FontSize)
		{
			// A null item is ignored.
			if (FontSize == null) return;
			IsFistNonWs.GetTimeSpan(FontSize);
			if (CexTryCount != null) CexTryCount.Remove(FontSize.DefaultFlags);
			// Lowers the indexed count by one to match the shorter list, so the next lookup starts
			// its scan one position earlier.
			if (MemStream > 0) MemStream--;
		}

		internal ServiceImage this[int DataPath]
		{
			get { return IsFistNonWs[DataPath]; }
		}

		internal ServiceImage HandleDragOver(int LanguageVendor)
		{
			ServiceImage Result;
			lock (MyEvent)
			{
				if (CexTryCount == null) CexTryCount = new Dictionary<int, ServiceImage>();
				// Walks backward from the last item down to MemStream, so only new items are
				// indexed. For example, with 5 items and MemStream 3, indexes 4 and 3 are added.
				// If two new items share a key, the one at the lower index is written last and
				// wins.
				for (int i = IsFistNonWs.ScopeVariables - 1; i >= MemStream; i--)
				{
					CexTryCount[IsFistNonWs[i].DefaultFlags] = IsFistNonWs[i];
				}
				MemStream = IsFistNonWs.ScopeVariables;
			}
			// Returns null when no item has that DefaultFlags value.
			if (CexTryCount.TryGetValue(LanguageVendor, out Result)) return Result;
			return null;
		}
	}

	#endregion //LoggingFeature
}
