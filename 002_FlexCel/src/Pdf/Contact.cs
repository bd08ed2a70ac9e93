/*
 * Collects the tagged items of one sheet region so FindRoot can write them in one pass.
 * GetSymReader records cells: each call must pass the next consecutive PopReceipt, and it counts
 * cells per row offset from the first row seen. TestFalseFalse queues non-cell items. When the row
 * collector has a table, FindRoot reserves one id per cell, registers each row's run with the
 * collector, and adds a TD tag per cell. Then it reserves ids for the queued items, tags them, and
 * hands their range to the collector.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region TagStructure
	internal class Contact
	{
		#region Private Members
		/// <summary>
		/// Number of cells recorded. InnerRule + TextLine is the PopReceipt the next call must
		/// pass.
		/// </summary>
		private int TextLine = 0;
		private readonly List<ScheduledTask> InChar = new List<ScheduledTask>();
		private readonly List<int> TriggerAfter = new List<int>();
		/// <summary>
		/// First row seen. Row counts are indexed by RememberMe minus this.
		/// </summary>
		private int RightShiftRole = - 1;
		private int InnerRule = -1;
		#endregion

		#region Public Methods
		internal void TestFalseFalse(int AsLocalTime, string Member5, QueryCommand SyntaxErrors)
		{
			InChar.Add(new ScheduledTask(AsLocalTime, Member5, SyntaxErrors));
		}
		#endregion

		#region Add Entries
		internal void GetSymReader(int RememberMe, int Resident, int PopReceipt)
		{
			if (TextLine == 0)
			{
				InnerRule = PopReceipt;
				RightShiftRole = RememberMe;
			}
			else
			{
				// For example, if the first call passes PopReceipt 10, the third call must pass
				// 12. Otherwise an internal error is thrown.
				if (InnerRule + TextLine != PopReceipt) FlxMessages.ThrowException(FlxErr.ErrInternal);//should not happen.
				if (RememberMe < RightShiftRole) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			TextLine++;

			// This pads the list so the row's slot exists. For example, rows 3 then 5 give counts
			// [1,0,1], and row 4 is kept as a zero.
			for (int i = TriggerAfter.Count; i <= RememberMe - RightShiftRole; i++)
				TriggerAfter.Add(0);
			TriggerAfter[RememberMe - RightShiftRole]++;
		}
		#endregion

		public void FindRoot(FromDouble ILRanges, IPdfPageTagger ColumnNumber)
		{
			if (ILRanges.TargetElement)
			{
				// Reserves TextLine consecutive ids. f then walks them in the same order the cells
				// were counted.
				int first = ColumnNumber.GetObjectIds(TextLine);
				int f = 0;
				for (int i = 0; i < TriggerAfter.Count; i++)
				{
					checked
					{
						ILRanges.GetDbProvider(first + f, RightShiftRole + i, TriggerAfter[i]);
					}
					for (int j = 0; j < TriggerAfter[i]; j++)
					{
						checked
						{
							// The parent is the TR of this row: the first TR id plus the 1-based
							// row number minus one, matching Account.DestroyIcon.
							ColumnNumber.AddContentTag(first + f, ILRanges.MatchAny() + RightShiftRole - 1 + i, InnerRule + f, "TD", null);
						}
						f++;
					}
				}
			}

			// A block of ids is always reserved, even when InChar is empty. The registered range
			// then has a count of 0 and adds no kids.
			int tt = ColumnNumber.GetObjectIds(InChar.Count);

			for (int i = 0; i < InChar.Count; i++)
			{
				ColumnNumber.AddContentTag(tt + i, ILRanges.CommitByte, InChar[i].CurrentStream, InChar[i].EndPointIndex, InChar[i].BlogUrlBox);
			}
			ILRanges.HasInterfaces(new ConversionType(tt, InChar.Count));
		}
	}
	#endregion
}
