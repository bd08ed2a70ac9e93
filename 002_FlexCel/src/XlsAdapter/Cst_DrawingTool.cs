/*
 * Keeps a de-duplicated string table in which a dictionary maps each entry to one canonical
 * EndpointModel, whose use count rises on every lookup. PopFirst loads the table and also fills a
 * position list for TestMinLocal. StartAt saves it: AsSingleton numbers the entries,
 * MapConstructor writes them across records, and CreateForSpan then writes a sampled index from
 * the positions that write recorded, so both passes need the same order. GetFooterBytes repeats
 * that layout with no writer to get the byte total.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Writes a list of all LabelSST's.	
	///</summary>
	/// <remarks>It doesn't store the strings though. Strings are stored in a <see cref="Sst">SST record</see>, since they are likely to be repeated.
	/// Long strings, placed in a continue record, increase file size, and it is unfeasible to write a string, or part of it, in one row, so if
	/// the string is large (longer than 128 bytes), it is stored in the SST.</remarks>
	internal class DeletesEntity
	{
		internal LeafChar CurrentScope;
		/// <summary>
		/// Maps each entry to itself so that an equal, freshly built key can be swapped for the
		/// stored instance.
		/// </summary>
		private Dictionary<EndpointModel, EndpointModel> StatementStart;
        /// <summary>
        /// Entries in read order, with duplicates sharing one instance; TestMinLocal indexes into
        /// it.
        /// </summary>
        internal List<EndpointModel> Ifaces;

		private static Dictionary<EndpointModel, EndpointModel> LogErrorEvent(int MessageList)
		{
			return new Dictionary<EndpointModel, EndpointModel>(MessageList);
		}

        internal DeletesEntity()
		{
			StatementStart = LogErrorEvent(16);
		}

		/// <summary>
		/// Read constructor. Used only when loading a file, to reconstruct the an existing list.
		///</summary>
		///<param name="SnapshotTime">The record calling the constructor.</param>
		///<remarks>Byte[] data will contain here all data up to the end of the record.</remarks>
		internal void PopFirst(ProfileFields SnapshotTime)
		{
			// Entries begin after the uint at offset 4 that IsUndecided reads; the EndpointModel
			// constructor advances br and offs by reference.
			int offs = 8;
            OAuthToken br = SnapshotTime;
			StatementStart = LogErrorEvent((int)SnapshotTime.IsUndecided);
			Ifaces = new List<EndpointModel>((int)SnapshotTime.IsUndecided);

			while(br.Loadsize != null || offs < (br.OptionIndex))
			{
				EndpointModel regla;
				EndpointModel label = new EndpointModel(ref br, ref offs);
				if (StatementStart.TryGetValue(label, out regla))
				{
					Ifaces.Add(regla);
				}
				else
				{
					StatementStart.Add(label, label);
					Ifaces.Add(label);
				}
			}
		}

		internal void IListInsert( EditTextBox LogOnText)
		{
			if (Ifaces == null) 
				Ifaces = new List<EndpointModel>();

			EndpointModel label = new EndpointModel(LogOnText.SumFlushDelay, LogOnText.ScriptContent, false);
			EndpointModel labelFinal;

			if (StatementStart.TryGetValue(label, out labelFinal))
			{
				Ifaces.Add(labelFinal);
				return;
			}
			
			Ifaces.Add(label);
			StatementStart.Add(label, label);
		}

		internal void ReadBlob()
		{
			Ifaces = null;
		}


		internal static EndpointModel WithSchedule(DeletesEntity BackgroundFill, IFlexCelFontList SessionState, object ExplicitHeight)
		{
			TRichString str = ExplicitHeight as TRichString;
			// Formatted text goes through GetNextNode so its fonts are registered in SessionState;
			// anything else becomes a string with the run array DoSquare returns for run-less
			// text.
			if (str != null && str.RTFRunCount > 0) return BackgroundFill.GetNextNode(str, SessionState);
			string val = Anchor.ScavengeChunks(ExplicitHeight);
			return BackgroundFill.GetUsing(val, FlexCel.Core.RealTimer.TestUpload<TRTFRun>());
		}

		internal void StartAt(MessageOpcode ExprClassName, AMapEntry IsAbsoluteUrl)
		{
			
			long curOffset = ExprClassName.PropertyA;
			byte[] s = new byte[8227];
		
			// The header is 252 at offset 0 plus the body length at offset 2, filled in at the
			// end; entries append from pos, and EndpointModel flushes the buffer when it fills.
			FlexCel.Core.ByteArrayOps.SetUInt16(s, 0, 252);
			
			bool Strict = IsAbsoluteUrl.SchemaSet;

			uint needsItemIndex;
			IEnumerator<EndpointModel> MatchCase;
			EndpointModel[] ToolbarOrder;
			// The body starts with the sum of use counts at offset 4 and the distinct-entry count
			// at offset 8.
			AsSingleton(Strict, out needsItemIndex, out MatchCase, out ToolbarOrder);
			
			FlexCel.Core.ByteArrayOps.SetUInt32(s, 4, needsItemIndex);
			FlexCel.Core.ByteArrayOps.SetUInt32(s, 8, StatementStart.Count);

			int pos = 12;
			long FinalValue = 0;

			if (Strict)
			{
				foreach(EndpointModel bc in ToolbarOrder)
					bc.MapConstructor(ExprClassName, s, ref pos, ref curOffset, ref FinalValue);
			}
			else
			{
				// The enumerator ended inside AsSingleton; resetting it replays the same
				// dictionary order, so entries are written in the order their WriteFloat numbers
				// were given.
				MatchCase.Reset();
				while(MatchCase.MoveNext())
					MatchCase.Current.MapConstructor(ExprClassName, s,  ref pos, ref curOffset, ref FinalValue);
			}

			FlexCel.Core.ByteArrayOps.SetUInt16(s, 2, pos - 4);

			ExprClassName.CharTest1((ushort)(s[0] + (s[1] << 8)), (ushort)(s[2] + (s[3] << 8)));
			ExprClassName.SetExpandedSql(s, 4, pos - 4);
			FinalValue += pos;

			// Must come after the writes, because the index reads the PausedReason and FirstOrder
			// values they set.
			CreateForSpan(ExprClassName, Strict);

		}

		internal void AsSingleton(bool Strict, out uint HandleColumn, out IEnumerator<EndpointModel> MatchCase, out EndpointModel[] ToolbarOrder)
		{
			uint actNeeded = 0;
			HandleColumn = 0;
			MatchCase = null;
			ToolbarOrder = null;

			if (Strict)
			{
				ToolbarOrder = new EndpointModel[StatementStart.Count];
				StatementStart.Keys.CopyTo(ToolbarOrder, 0);
				// Sorting by CompareTo makes the numbering independent of hash order; e.g. counts
				// 2, 1 and 4 give WriteFloat 0, 1, 2 and HandleColumn 7.
				Array.Sort(ToolbarOrder);

				foreach(EndpointModel bc in ToolbarOrder)
				{
					bc.WriteFloat = actNeeded;
					HandleColumn += (uint)bc.UnsavedValue;
					actNeeded ++;
				}
			}
			else
			{
				MatchCase = StatementStart.Keys.GetEnumerator();
				while(MatchCase.MoveNext())
				{
					EndpointModel fs = MatchCase.Current;
					fs.WriteFloat = actNeeded;
					HandleColumn += (uint)fs.UnsavedValue;
					actNeeded++;
				}
			}
		}
		internal void CreateForSpan(MessageOpcode Formats, bool WindowTitle)
		{

			// Every RowsInIndex-th entry is indexed, at least 8 apart; e.g. 100 entries give 8 and
			// 13 slots (entries 0, 8, …, 96), and 2000 entries give 16 and 125 slots.
			ushort RowsInIndex = (ushort)(StatementStart.Count/128 + 1);
			if (RowsInIndex < 8) RowsInIndex = 8;

			int IndexSize;
			if (StatementStart.Count == 0)
				IndexSize = 0;
			else
				IndexSize = (StatementStart.Count-1)/RowsInIndex + 1;

			Formats.CharTest1(0xFF, (ushort)(2 + 8 * IndexSize));

			Formats.OnValueChanged(RowsInIndex);

			int rowInIndex = 0;

			if (WindowTitle)
			{
				EndpointModel[] labels = new EndpointModel[StatementStart.Count];
				StatementStart.Keys.CopyTo(labels, 0);
				Array.Sort(labels);

				while (rowInIndex < labels.Length)
				{
					EndpointModel gc = labels[rowInIndex];
					Formats.BeginInvoke((uint)gc.PausedReason);
					Formats.ParseIndexer(gc.FirstOrder);
					rowInIndex += RowsInIndex;
				}
			}

			else 
			{
				using(IEnumerator<EndpointModel> en = StatementStart.Keys.GetEnumerator())
				{
					while (en.MoveNext())
					{
						EndpointModel Nss = en.Current;
						Formats.BeginInvoke((uint)Nss.PausedReason);
						Formats.ParseIndexer(Nss.FirstOrder);
						for (int i = 0; i < RowsInIndex - 1; i++)
							if (!en.MoveNext()) return;
					}
				}
			}
		}

		internal static TRTFRun[] DoSquare(TRichString HasRows, IFlexCelFontList UseExplict)
		{
			if (HasRows == null || HasRows.RTFRunCount == 0) return FlexCel.Core.RealTimer.TestUpload<TRTFRun>();
			// New runs keep each FirstChar but take the font index AddFont returns in UseExplict.
			TRTFRun[] RTFRun = new TRTFRun[HasRows.RTFRunCount];
            for (int i = 0; i < HasRows.RTFRunCount; i++)
            {
                RTFRun[i].FirstChar = HasRows.RTFRun(i).FirstChar;
                RTFRun[i].FontIndex = UseExplict.AddFont(HasRows.GetFont(HasRows.RTFRun(i).FontIndex));
            }
            return RTFRun;
		}

        internal EndpointModel GetNextNode(TRichString Variadic, IFlexCelFontList SelectedThread)
		{
			return GetUsing(Variadic.Value, DoSquare(Variadic, SelectedThread));
		}

		internal EndpointModel GetUsing(string NumberOfHits, TRTFRun[] IsBsonNull)
		{
			if (StatementStart == null) StatementStart = LogErrorEvent(16);
			// Each call counts one use of the returned instance: a stored equal entry has its
			// count raised, while a new one starts at 1 and is stored; e.g. the same text added
			// twice leaves one entry with count 2.
			EndpointModel label = new EndpointModel(NumberOfHits, IsBsonNull, false);
			EndpointModel labelFinal;

			if (StatementStart.TryGetValue(label, out labelFinal))
			{
				label = labelFinal;
				label.IsTimeIncluded();
			}
			else
			{
				label.IsTimeIncluded();
				StatementStart.Add(label, label);
			}
			
			return label;
		}

		internal void IsShiftPressed()
        {
			// Unused entries are gathered first, since removing keys while enumerating the
			// dictionary would throw.
			List<EndpointModel> ta = new List<EndpointModel>();
			
			foreach (EndpointModel UsedEntries in StatementStart.Keys)
			{
				if (UsedEntries.UnsavedValue > 0) continue;
				ta.Add(UsedEntries);
			}

			for (int i = 0; i < ta.Count; i++)
				StatementStart.Remove(ta[i]);
		}

		/// <summary>
		/// Computes the index size with CreateForSpan's slot arithmetic: the 2 + 8 per slot it
		/// announces, plus sizeof(uint).
		/// </summary>
		private long ListAllGitAcls()
		{
			int RowsInIndex = StatementStart.Count/128 + 1;
			if (RowsInIndex < 8) RowsInIndex = 8;

			int IndexSize;
			if (StatementStart.Count == 0)
				IndexSize = 0;
			else
				IndexSize = (StatementStart.Count-1)/RowsInIndex + 1;

			return 2 + 8 * IndexSize + sizeof(uint);
		}

        /// <summary>
        /// A dry run of StartAt's entry writing: with no writer, MapConstructor and its flushes
        /// only move pos and add each flushed pos to FinalValue, so the total covers every record's
        /// body plus 4 header bytes; with no flush it is 12 plus the entry bytes.
        /// </summary>
        private long SpreadSregToAX(bool IndentXml)
        {
            long curOffset = 0;
            byte[] s = new byte[8227];
            int pos = 12;
            long FinalValue = 0;
            if (IndentXml)
            {
                EndpointModel[] ToolbarOrder = new EndpointModel[StatementStart.Count];
                StatementStart.Keys.CopyTo(ToolbarOrder, 0);
                Array.Sort(ToolbarOrder);

                foreach (EndpointModel bc in ToolbarOrder)
                    bc.MapConstructor(null, s, ref pos, ref curOffset, ref FinalValue);
            }
            else
            {
                foreach (EndpointModel Nss in StatementStart.Keys)
                    Nss.MapConstructor(null, s, ref pos, ref curOffset, ref FinalValue);
            }
            FinalValue += pos;
            return FinalValue;
        }


		internal long GetFooterBytes(bool BoolProperty)
		{
			return SpreadSregToAX(BoolProperty) + ListAllGitAcls();
		}

		internal int OnMissing 
		{
			get {return StatementStart.Count;}
		}

		/// <summary>
		/// Returns the stored instance equal to the key; the Dictionary indexer throws
		/// KeyNotFoundException when there is none.
		/// </summary>
		internal EndpointModel this[EndpointModel NextCommandId] 
		{
			get {return StatementStart[NextCommandId];}
		}

        internal void DelegateName(CachedResource FAILED)
        {
            LeafChar.HandleInclude(ref CurrentScope, FAILED);
        }
		internal EndpointModel TestMinLocal(long StateUrl)
		{
			// StateUrl is a position in PopFirst's read order; any position at or past the end is
			// reported as an invalid file, and a hit counts one more use.
			if (StateUrl >= Ifaces.Count)
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}

			Ifaces[(int)StateUrl].IsTimeIncluded();
		    return Ifaces[(int)StateUrl];
		}
	}

	///<summary>
	/// This is used only to load Sst records from a file.
	///</summary>
	internal class ProfileFields: OAuthToken
	{

		#region Constructors
		internal ProfileFields(int SqlServer, byte[] AllowNullItems, DebuggerObject Member6)
			: base(SqlServer, AllowNullItems, Member6) 
		{
		}
		#endregion
		/// <summary>
		/// Used as the capacity for PopFirst's dictionary and list; it lines up with the
		/// distinct-entry count StartAt writes at body offset 4.
		/// </summary>
		internal long IsUndecided { get { return FlexCel.Core.ByteArrayOps.GetUInt32(DirtyBaseText, 4);}}
	}
}
