/*
 * Keeps one shared instance per distinct string in a dictionary that maps each OAuthReporting to
 * itself (MonitorEnter). While loading, PushBack or SetupParser also fill a positional list
 * (MaxRevision) so that ScriptNames can turn indexes read from cells into strings, and WithTimeout
 * drops that list afterwards. HasNoValue, UndoLast and SwapAnchors raise a string's reference
 * count, and GetLCID purges strings whose count is zero or less. Saving goes through
 * ObjectConstant: GetTriggerKeys numbers the strings, the string records are written, and then
 * GetTop writes the index record; CastAs predicts the same size without a stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Intent 
	{
		internal MemberRefProps PostcodeRow;

		#region Constructors

		/// <summary>
		/// Capacity is only a sizing hint; equal content maps to one instance because the keys use
		/// OAuthReporting.Equals and GetHashCode.
		/// </summary>
		private static Dictionary<OAuthReporting, OAuthReporting> UnmapProperty(int Tomorrow)
		{
			return new Dictionary<OAuthReporting, OAuthReporting>(Tomorrow);
		}


		internal Intent()
		{
			MonitorEnter = UnmapProperty(16);
		}

		internal void PushBack(LogDelegate MetaWriteRole)
		{
			// Reading starts past the two 4-byte counts that ObjectConstant stores after the
			// 4-byte record header.
			int FileOffset = 8;

			LayerManager TestState = MetaWriteRole;

			// The list gets one entry per stored string, duplicates included, so list positions
			// match the indexes that cells carry.
			MonitorEnter = UnmapProperty((int)MetaWriteRole.TooltipText);
			MaxRevision = new List<OAuthReporting>((int)MetaWriteRole.TooltipText);

			while(true)
			{
				// Each OAuthReporting constructor call advances TestState and FileOffset by ref,
				// which is what moves this loop forward.
				if (TestState.Durability == null && FileOffset >= TestState.SizeOfToken) break; //The stream can end in 1 or more CONTINUE records only. no need to parse those.

				OAuthReporting NewReference = new OAuthReporting(ref TestState, ref FileOffset);

				OAuthReporting OldReference;
				// A duplicate reuses the first instance but still takes a list slot, so index n
				// yields the nth stored string.
				if (MonitorEnter.TryGetValue(NewReference, out OldReference))
				{
					MaxRevision.Add(OldReference);
				}
				else
				{
					MonitorEnter.Add(NewReference, NewReference);
					MaxRevision.Add(NewReference);
				}
			}
		}
		#endregion

		internal void SetupParser(JsonScanner TextSnapshot)
		{
			// The list may be null after WithTimeout, but MonitorEnter must already exist, which
			// the constructor ensures.
			if (MaxRevision == null) MaxRevision = new List<OAuthReporting>();
			OAuthReporting A = new OAuthReporting(TextSnapshot.CmdLineList, TextSnapshot.Intrusive, false);
			OAuthReporting B;
			if (MonitorEnter.TryGetValue(A, out B))
			{
				MaxRevision.Add(B);
				return;
			}   
			
			MaxRevision.Add(A);
			MonitorEnter.Add(A, A);
		}

		internal void WithTimeout()
		{
			// ScriptNames needs this list, so call this only after every index has been resolved.
			MaxRevision = null;
		}
		
		#region ISharedStringTable Members

		internal static OAuthReporting SwapAnchors(Intent TheProperty, IFlexCelFontList IsPositive, object BaseAdress)
		{
			// A rich string with runs keeps them, with fonts remapped into IsPositive; any other
			// value is stored as plain text with no runs. Either way, the returned instance has
			// its reference count raised.
			TRichString S = BaseAdress as TRichString;
			return S != null && S.RTFRunCount > 0 ? TheProperty.UndoLast(S, IsPositive) : TheProperty.HasNoValue(FileTable.AddPutRoute(BaseAdress), new TRTFRun[0]);
		}
		
		//--Serialization
		internal void ObjectConstant(ProductsModule InitialValue, DockToolButton IsInCallback)
		{
			long MemberGroup = InitialValue.SomeInt; //keep the offset. Needed further down.
			// The whole record, header included, is built here; WriteSection flushes it each time
			// it fills and carries on in a new record.
			byte[] WriteBuffer = new byte[8227];

			KeyProcessor.FindFieldInfo(WriteBuffer, 0, 252);    //Type

			uint RatingsCount;
			IEnumerator<OAuthReporting> OldReference;
			OAuthReporting[] V;

			// This must run before any section is written, because it assigns each CModOpt in
			// exactly the order used below.
			GetTriggerKeys(IsInCallback.JumpListRaw, out RatingsCount, out OldReference, out V); //I've tried serializing while validating, but I get no speed-up.

			// Offset 4 holds the sum of reference counts and offset 8 the number of distinct
			// strings.
			KeyProcessor.TestBlobSAS(WriteBuffer, 4, RatingsCount);
			KeyProcessor.TestBlobSAS(WriteBuffer, 8, MonitorEnter.Count);

			int SectionPos = 12; //Strings start after the BIFF header and the total, the unique count and the header. We'll do CONTINUE handling later.
			long StringOffset = 0;

			if (IsInCallback.JumpListRaw)
			{
				for (int i = 0; i < V.Length; i++)
				{
					V[i].WriteSection(InitialValue, WriteBuffer, ref SectionPos, ref MemberGroup, ref StringOffset);
				}
			}
			else
			{
				OldReference.Reset();
 
				while(OldReference.MoveNext())
				{
					OldReference.Current.WriteSection(InitialValue, WriteBuffer, ref SectionPos, ref MemberGroup, ref StringOffset);
				}
			}

			//Set up section length
			KeyProcessor.FindFieldInfo(WriteBuffer, 2, SectionPos - 4);

			// Writes the last, possibly partial, record: the type and length from bytes 0-3 form
			// the header, and the body follows.
			InitialValue.MiDarkBlue((ushort)(WriteBuffer[0] + (WriteBuffer[1] << 8)), (ushort)(WriteBuffer[2] + (WriteBuffer[3] << 8))); //keep this here to allow later investigation of holes in the stream.
			InitialValue.FromStringTest(WriteBuffer, 4, SectionPos - 4);

			StringOffset += SectionPos;

			// GetTop reads the positions that WriteSection stored in each string, so it must come
			// after the records and use the same ordering flag.
			GetTop(InitialValue, IsInCallback.JumpListRaw);
		}

		/// <summary>
		/// CModOpt becomes 0, 1, 2 and so on, in sorted order (Invoker) or dictionary order
		/// (OldReference, which callers rewind). RatingsCount sums the reference counts: strings
		/// used 2, 1 and 4 times give 7.
		/// </summary>
		internal void GetTriggerKeys(bool DatabaseReset, out uint RatingsCount, out IEnumerator<OAuthReporting> OldReference, out OAuthReporting[] Invoker)
		{
			uint Count = 0;
			RatingsCount = 0;
			OldReference = null;
			Invoker = null;

			if (DatabaseReset)
			{
				Invoker = new OAuthReporting[MonitorEnter.Count];
				MonitorEnter.Keys.CopyTo(Invoker, 0);
				Array.Sort(Invoker);

				foreach(OAuthReporting SR in Invoker)
				{
					SR.CModOpt = Count;
					RatingsCount += (uint)SR.UrlPrefix;
					Count++;
				}
			}
			else
			{
				OldReference = MonitorEnter.Keys.GetEnumerator();
 
				while(OldReference.MoveNext())
				{
					OAuthReporting CurStr = OldReference.Current;

					CurStr.CModOpt = Count;
					RatingsCount += (uint)CurStr.UrlPrefix;
					Count++;
				}
			}
		}
		//--end serialization

		//--Finalization
		internal void GetTop(ProductsModule ValueProvider, bool MultipleEntry)
		{
			// For 2000 strings, Block is 2000/128+1 = 16, which gives (2000-1)/16+1 = 125 buckets;
			// for 1000 strings, Block stays at 8, also giving 125 buckets. An empty table gives 0
			// buckets and a length of 2.
			ushort Block = (ushort)(MonitorEnter.Count / 128 + 1); //we'll put one pointer to allow 128 strings on a bucket.
			if (Block < 8) Block = 8;

			int NumOfBuckets = 0;
			if (MonitorEnter.Count == 0) NumOfBuckets = 0;
			else
				NumOfBuckets = (MonitorEnter.Count - 1) / Block + 1;

			ValueProvider.MiDarkBlue((ushort)255, (ushort)(2 + NumOfBuckets * 8));
			ValueProvider.CommitSingle(Block);

			if (MultipleEntry)
			{
				OAuthReporting[] SortedStrings = new OAuthReporting[MonitorEnter.Count];
				MonitorEnter.Keys.CopyTo(SortedStrings, 0);
				Array.Sort(SortedStrings);

				// Only the first string of each bucket is recorded: its absolute stream position
				// and its offset inside its record.
				for (int i = 0; i < SortedStrings.Length; i += Block)
				{
					OAuthReporting Str = SortedStrings[i];

					ValueProvider.AssetRewrite((uint)Str.SystemAssembly);
					ValueProvider.ShowInternal(Str.LastPoint);
				}
			}
			else
			{
				using(IEnumerator<OAuthReporting> Enumerator = MonitorEnter.Keys.GetEnumerator())
				{
					while (Enumerator.MoveNext())
					{
						OAuthReporting Str = Enumerator.Current;
						ValueProvider.AssetRewrite((uint)Str.SystemAssembly);
						ValueProvider.ShowInternal(Str.LastPoint);

						// Skips the rest of the bucket; running out of strings simply ends the
						// last, partial bucket.
						for(int i = 0; i < Block - 1; i++)
						{
							bool MoreStrings = Enumerator.MoveNext(); //setup enumerator to start in the bucket that goes after the base one.
							if (!MoreStrings) return; //if stream is corrupt we don't want to throw exceptions here.
						}
					}
				}
			}
		}
		//--End finalization 
		#endregion
		#region Tools
		internal static TRTFRun[] OtherFlags(TRichString CanvasSize, IFlexCelFontList AllowsAmount)
		{
			// Returns an empty array, never null.
			if (CanvasSize == null || CanvasSize.RTFRunCount == 0) return new TRTFRun[0];
			TRTFRun[] Result = new TRTFRun[CanvasSize.RTFRunCount];

			for (int i = 0; i < CanvasSize.RTFRunCount; i++)
			{
				Result[i].FirstChar = CanvasSize.RTFRun(i).FirstChar;
				// The font is added to AllowsAmount, and the index that AddFont returns replaces
				// the run's own.
				Result[i].FontIndex = AllowsAmount.AddFont(CanvasSize.GetFont(CanvasSize.RTFRun(i).FontIndex));
			}
			return Result;
		}

		internal OAuthReporting UndoLast(TRichString FciEnergy, IFlexCelFontList FindNews)
		{
			return HasNoValue(FciEnergy.Value, OtherFlags(FciEnergy, FindNews));
		}

		/// <summary>
		/// Returns an existing equal entry instead of the new one, and raises the returned
		/// instance's reference count in both cases.
		/// </summary>
		internal OAuthReporting HasNoValue(string FormName, TRTFRun[] BeginRegex)
		{
			if (MonitorEnter == null) MonitorEnter = UnmapProperty(16);
			OAuthReporting A = new OAuthReporting(FormName, BeginRegex, false);

			OAuthReporting O;
			if (MonitorEnter.TryGetValue(A, out O))
			{
				A = O;
				A.ResolveView();
			}
			else
			{
				A.ResolveView();
				MonitorEnter.Add(A, A);
			}

			return A;
		}

		internal void GetLCID()
		{
			// Removals are deferred because a Dictionary cannot be changed while its keys are
			// enumerated.
			List<OAuthReporting> Removing = new List<OAuthReporting>();
			foreach (OAuthReporting aPair in MonitorEnter.Keys)
			{
				if (aPair.UrlPrefix <= 0)
					Removing.Add(aPair);
			}

			for (int i = 0; i < Removing.Count; i++)
				MonitorEnter.Remove(Removing[i]);
		}

		/// <summary>
		/// Uses the same arithmetic as GetTop: 2 bytes for Block, 8 per bucket and a 4-byte header,
		/// so 1000 strings give 1006.
		/// </summary>
		private long GenericEnum()
		{
			int Strings = MonitorEnter.Count / 128 + 1;
			if (Strings < 8) Strings = 8;

			int Buckets = 0;
			if (MonitorEnter.Count == 0) Buckets = 0;
			else
				Buckets = (MonitorEnter.Count - 1) / Strings + 1;

			return 2 + 8 * Buckets + 4;
		}

		/// <summary>
		/// A dry run in which WriteSection gets no stream, so it only advances positions, and each
		/// flush adds a whole record, header included. IsUndecided must match the save's ordering,
		/// because order decides where records split.
		/// </summary>
		private long Base64Member(bool IsUndecided)
		{
			long MemberGroup = 0;
			byte[] WriteBuffer = new byte[8227];

			int SectionPos = 12; //Strings start after the BIFF header and the 3 header values. Can't be 0 here.
			long StringOffset = 0;

			if (IsUndecided)
			{
				OAuthReporting[] V = new OAuthReporting[MonitorEnter.Count];
				MonitorEnter.Keys.CopyTo(V, 0);
				Array.Sort(V);

				foreach(OAuthReporting SR in V)
				{
					SR.WriteSection(null, WriteBuffer, ref SectionPos, ref MemberGroup, ref StringOffset);
				}
			}
			else
			{
				foreach(OAuthReporting SR in MonitorEnter.Keys)
				{
					SR.WriteSection(null, WriteBuffer, ref SectionPos, ref MemberGroup, ref StringOffset);
				}
			}

			StringOffset += SectionPos;
            
			return StringOffset;
		}

		internal long CastAs(bool Latitude)
		{
			return Base64Member(Latitude) + GenericEnum();
		}

		#endregion

		#region Properties
		/// <summary>
		/// Counts distinct strings, not total uses.
		/// </summary>
		internal int BirthDay {get {return MonitorEnter.Count;}}

		internal List<OAuthReporting> MaxRevision;
		private Dictionary<OAuthReporting, OAuthReporting> MonitorEnter;

		internal OAuthReporting this[OAuthReporting ElementMethod]
		{
			get {return MonitorEnter[ElementMethod];}
		}

		internal void ToPercent(TXlsxValueAxis CaretOffset)
		{
			MemberRefProps.SendChange(ref PostcodeRow, CaretOffset);
		}

		internal OAuthReporting ScriptNames(long NewMember)
		{
			// Out-of-range indexes are reported as ErrExcelInvalid; a hit also raises the string's
			// reference count.
			if (NewMember >= MaxRevision.Count) RESTCommand.GetSubSystem(XlsErr.ErrExcelInvalid);
			MaxRevision[(int)NewMember].ResolveView();
			return MaxRevision[(int)NewMember];
		}
		#endregion

	}
}
