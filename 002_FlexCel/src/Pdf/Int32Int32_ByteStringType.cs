/*
 * Collects two kinds of entries and later emits them through an IPdfPageTagger: named entries
 * added by VariablesNames, and numbered items registered by IsNotDynamic, which counts items per
 * row relative to the first row seen. SetUpProvider reserves a block of object ids for each kind,
 * tags every entry, and hands the named entries' first id and count to DaysExcluded as an
 * ImageReader. Numbered items are emitted only when DaysExcluded.RequestDate is true.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ValueMapping
	{
		private List<MemberRefProps> EofHandler = new List<MemberRefProps>();
		/// <summary>
		/// First row and first id, recorded by the first IsNotDynamic call; both stay -1 until
		/// then.
		/// </summary>
		private int MultiStream = -1;
		private int OpenCurlyBrace = -1;
		/// <summary>
		/// RequestUri[k] counts the items whose row is MultiStream + k.
		/// </summary>
		private List<int> RequestUri = new List<int>(); 
		private int EmptyRecords = 0;

		internal void VariablesNames(int ResponseLength, string RotateCW, Subscribe Inputs)
		{
			EofHandler.Add(new MemberRefProps(ResponseLength, RotateCW, Inputs));
		}

		internal void IsNotDynamic(int ReqTimedOut, int EraseSelection, int LoadPalette)
		{
			if (EmptyRecords == 0)
			{
				OpenCurlyBrace = LoadPalette;
				MultiStream = ReqTimedOut;
			}
			else
			{
				#region Verifications
				// Ids must arrive consecutively from the first, e.g. a first id of 40 means the
				// third call must pass 42; anything else throws an internal error.
				if (OpenCurlyBrace + EmptyRecords != LoadPalette)
				{
					FlxMessages.ThrowException(FlxErr.ErrInternal);
				}

				// No row may come before the first row, since its offset into RequestUri would be
				// negative.
				if (ReqTimedOut < MultiStream)
				{
					FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				#endregion
			}

			#region Row-Col data
			EmptyRecords++;

			// Pads with zero counts so rows skipped between calls still get a slot.
			for (int i = RequestUri.Count; i <= ReqTimedOut - MultiStream; i++)
			{
				RequestUri.Add(0);
			}
			RequestUri[ReqTimedOut - MultiStream]++;
			#endregion
		}

		internal void SetUpProvider(MouseHandler DaysExcluded, IPdfPageTagger Durable)
		{
			if (DaysExcluded.RequestDate)
			{
				// Reserves one id per numbered item and returns the first; ids are handed out row
				// by row in offset order.
				int TableObj = Durable.GetObjectIds(EmptyRecords);
				int Obj = 0;
				for (int i = 0; i < RequestUri.Count; i++)
				{
					DaysExcluded.AsBlock(TableObj + Obj, MultiStream + i, RequestUri[i]);
					for (int j = 0; j < RequestUri[i]; j++)
					{
						// Each item takes the next reserved id and content id OpenCurlyBrace +
						// Obj, e.g. the first item at offset 1 after 3 items at offset 0 uses
						// TableObj + 3 and OpenCurlyBrace + 3.
						Durable.AddContentTag(TableObj + Obj, DaysExcluded.AsInLastLine() + MultiStream - 1 + i, OpenCurlyBrace + Obj, "TD", null);
						Obj++;
					}
				}
			}

			int Objr = Durable.GetObjectIds(EofHandler.Count);
			for (int i = 0; i < EofHandler.Count; i++)
			{
				Durable.AddContentTag(Objr + i, DaysExcluded.InvalidClient, EofHandler[i].Thistype, EofHandler[i].CommandName, EofHandler[i].ClassLayout);
			}
			// Records the first reserved id and how many named entries follow it.
			DaysExcluded.Tailoff(new ImageReader(Objr, EofHandler.Count));
		}
	}

	internal struct ImageReader
	{
		public readonly int EntityId;
		public readonly int SnFixup;
		public ImageReader(int Partitions, int Repository)
		{
			EntityId = Partitions;
			SnFixup = Repository;
		}
	}
}
