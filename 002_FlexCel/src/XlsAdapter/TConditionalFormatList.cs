using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The conditional formats of a sheet, in the order they were added: each one a set of ranges
	/// with its rules (<see cref="TCondFmt"/>).
	/// </summary>
	internal class TConditionalFormatList
	{
		private readonly List<TCondFmt> FFormats;

		/// <summary>
		/// True once a format was added whose rule priorities may clash with those of the formats
		/// already there, until <see cref="ConfirmYesOrNo"/> renumbers them.
		/// </summary>
		private bool PrioritiesChanged;

		/// <summary>
		/// The rules read so far from the conditional formats of an xlsx sheet, by their id, so the
		/// rules of the extension section can complete them; null outside a read.
		/// </summary>
		private Dictionary<string, TCondFmtRule> RulesById;

		internal TConditionalFormatList()
		{
			FFormats = new List<TCondFmt>();
		}

		/// <summary>
		/// The number of conditional formats.
		/// </summary>
		internal int h3e7b7e731a0d429cbe63171117d32988
		{
			get { return FFormats.Count; }
		}

		/// <summary>
		/// Conditional format <paramref name="index"/> (0 based).
		/// </summary>
		internal TCondFmt this[int index]
		{
			get { return FFormats[index]; }
		}

		/// <summary>
		/// Adds a conditional format at the end, as read from a file.
		/// </summary>
		/// <summary>
		/// True when the format at index has a rule that is written in the given part of the xlsx sheet: the
		/// conditionalFormatting elements of the sheet (extended false) or those of its x14 extension (extended true),
		/// as each rule tells with ReadNewLines. The sheet writer writes a format in a part only when this is true.
		/// </summary>
		internal bool ReadInt64(int index, bool extended)
		{
			TCondFmtRule[] rules = this[index].f782ef720e30741a281a1d5a90609cd59;
			for (int i = 0; i < rules.Length; i++)
			{
				if (rules[i].ReadNewLines(extended)) return true;
			}
			return false;
		}

		internal void FixUpOldFormat(TCondFmt format)
		{
			FFormats.Add(format);
			PrioritiesChanged = true;
		}

		#region Read from xlsx
		/// <summary>
		/// Keeps the rules of a conditional format just read by their id (ids compare without case), so
		/// that a rule of the extension section with the same id completes it instead of being added
		/// again. A later rule with the same id replaces an earlier one; rules without id are not kept.
		/// </summary>
		internal void AppRelative(List<TCondFmtRule> rules)
		{
			for (int i = 0; i < rules.Count; i++)
			{
				string id = rules[i].KeyFinder;
				if (string.IsNullOrEmpty(id)) continue;
				if (RulesById == null) RulesById = new Dictionary<string, TCondFmtRule>(StringComparer.OrdinalIgnoreCase);
				RulesById[id] = rules[i];
			}
		}

		/// <summary>
		/// The rules of a conditional format of the extension section: a rule whose id names one read
		/// before takes its settings into that rule (<see cref="TCondFmtRule.DefineCtors"/>); the others
		/// make a new conditional format over ranges in target. Nothing is added when every rule had a
		/// match.
		/// </summary>
		internal void MakeReadOnly(TConditionalFormatList target, bool pivot, TCellRangeRecordList ranges, List<TCondFmtRule> rules)
		{
			List<TCondFmtRule> newRules = null;
			for (int i = 0; i < rules.Count; i++)
			{
				TCondFmtRule rule = rules[i];
				string id = rule.KeyFinder;
				TCondFmtRule existing;
				if (!string.IsNullOrEmpty(id) && RulesById != null && RulesById.TryGetValue(id, out existing))
				{
					existing.DefineCtors(rule);
					continue;
				}

				if (newRules == null) newRules = new List<TCondFmtRule>(rules.Count);
				newRules.Add(rule);
			}

			if (newRules != null) target.FixUpOldFormat(new TCondFmt(pivot, newRules.ToArray(), ranges));
		}

		/// <summary>
		/// Ends the read of the conditional formats of a sheet: the rules kept by id are dropped.
		/// </summary>
		internal void MarshalAsI4()
		{
			RulesById = null;
		}
		#endregion

		#region Save
		/// <summary>
		/// True when a rule of some conditional format needs the extension section of an xlsx file
		/// (the x14 form: data bar details, newer icon sets, text rules given by a formula).
		/// </summary>
		internal bool EvalHsl()
		{
			for (int i = 0; i < FFormats.Count; i++)
			{
				TCondFmtRule[] rules = FFormats[i].f782ef720e30741a281a1d5a90609cd59;
				if (rules == null) continue;
				for (int k = 0; k < rules.Length; k++)
				{
					if (rules[k].ReadNewLines(true)) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Before the sheet is saved, after formats were added: makes the priorities of all rules
		/// strictly increasing, in the order of their priorities and, among equal ones, of the formats
		/// and rules. A first priority of 0 or less becomes 1, and each one not above the one before
		/// becomes that one plus 1: sorted priorities 0, 3, 3, 5 become 1, 3, 4, 5.
		/// </summary>
		internal void ConfirmYesOrNo()
		{
			if (!PrioritiesChanged) return;
			PrioritiesChanged = false;

			List<TCondFmtRule> allRules = new List<TCondFmtRule>();
			for (int i = 0; i < FFormats.Count; i++)
			{
				TCondFmtRule[] rules = FFormats[i].f782ef720e30741a281a1d5a90609cd59;
				if (rules != null) allRules.AddRange(rules);
			}
			if (allRules.Count == 0) return;

			// A stable sort, so that rules of the same priority keep the order they have.
			TCondFmtRule[] sorted = new TCondFmtRule[allRules.Count];
			int[] order = new int[allRules.Count];
			for (int i = 0; i < order.Length; i++) { sorted[i] = allRules[i]; order[i] = i; }
			Array.Sort(order, (a, b) => { int c = sorted[a].Priority.CompareTo(sorted[b].Priority); return c != 0 ? c : a.CompareTo(b); });

			TCondFmtRule first = sorted[order[0]];
			if (first.Priority <= 0) first.Priority = 1;
			for (int i = 1; i < order.Length; i++)
			{
				TCondFmtRule prev = sorted[order[i - 1]];
				TCondFmtRule rule = sorted[order[i]];
				if (prev.Priority >= rule.Priority) rule.Priority = prev.Priority + 1;
			}
		}

		/// <summary>
		/// Forgets what each conditional format computed from the values of its cells (the set of
		/// unique values), so it is computed again the next time the formats are evaluated.
		/// </summary>
		internal void ComputeAlpha()
		{
			for (int i = 0; i < FFormats.Count; i++)
			{
				FFormats[i].GroupField = null;
			}
		}
		#endregion

		/// <summary>
		/// Range (0 based) is inserted rowCount times down and colCount times across at (destRow,
		/// destCol), and copied there as copyMode says: the ranges of every conditional format move with
		/// the inserted cells, and those that touch range are copied into the new cells.
		/// </summary>
		internal void InsertAndCopy(TXlsCellRange range, int destRow, int destCol, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, TCopyContext builder)
		{
			for (int i = 0; i < FFormats.Count; i++)
			{
				FFormats[i].RudeAbort(range, destRow, destCol, rowCount, colCount, copyMode, insertMode, builder);
			}
		}

		/// <summary>
		/// Range (0 based) is deleted rowCount times down and colCount times across: the ranges of every
		/// conditional format move up or left, and a format left with no range is removed.
		/// </summary>
		internal void Delete(TXlsCellRange range, int rowCount, int colCount, TCopyContext builder)
		{
			for (int i = FFormats.Count - 1; i >= 0; i--)
			{
				bool isEmpty;
				FFormats[i].ShowPolicy(range, rowCount, colCount, builder, out isEmpty);
				if (isEmpty) FFormats.RemoveAt(i);
			}
		}

		/// <summary>
		/// Range (0 based) moves so that its top left cell lands on (destRow, destCol): the ranges of
		/// the conditional formats inside it move with it, and a format left with no range (all its cells
		/// overwritten) is removed.
		/// </summary>
		internal void Move(TXlsCellRange range, int destRow, int destCol, TCopyContext builder)
		{
			for (int i = FFormats.Count - 1; i >= 0; i--)
			{
				FFormats[i].FileUpdated(range, destRow, destCol, builder);
				if (FFormats[i].xcccdd6325a96400bb1314c5014c693b3.kc9f4894f572547899aca8c5eee9c92be == 0) FFormats.RemoveAt(i);
			}
		}
	}
}
