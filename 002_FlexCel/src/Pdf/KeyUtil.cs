/*
 * Collects numbered runs per row and then emits a two-level structure tree through IPdfTagger.
 * UnmapProperty records runs against 1-based row numbers. TextSpecBasics then tags every row as
 * "TR" and every table as "Table". Rows are split into tables of Nearest rows each. Node numbers
 * come from the constructor bases: SpinButton is where row numbers start and Sharded is where
 * table numbers start.
 */
using System;
using System.Collections.Generic;
using FlexCel.Pdf;
using ActionJackson = FlexCel.Pdf.ActionJackson;


namespace FlexCel.Pdf
{
	internal class KeyUtil
	{
		public readonly int Sharded;
		public readonly int ImportName;
		public readonly int SpinButton;
		private List<RandomClass>[] CoClass;
		public readonly int Nearest;

		public KeyUtil(int IsExplicit, int MD5Checksum, int BufferSize, int IsUndecided, bool PolicyUrl)
		{
			Sharded = IsExplicit;
			ImportName = MD5Checksum;
			SpinButton = BufferSize;
			CoClass = new List<RandomClass>[IsUndecided];
			// Nearest is 8000 rows per table when the flag is set. Otherwise it is int.MaxValue,
			// so all rows fall into table 0.
			Nearest = FirstActions(PolicyUrl);
		}

		internal void TextSpecBasics(int IsApproved, IPdfTagger ResetPeriod)
		{
			int RowCount = IsHexDigit();
			for (int Row = 0; Row < RowCount; Row++)
			{
				// A row's parent is its table: with Nearest 8000, row 16500 goes under Sharded +
				// 2.
				ResetPeriod.AddStructTag(SpinButton + Row, Sharded + Row / Nearest, ShouldBeOfType(Row), "TR", null);
			}
			for (int Table = 0; Table < ImportName; Table++)
			{
				ResetPeriod.AddStructTag(Sharded + Table, IsApproved, GetActualType(RowCount, Table), "Table", null);
			}
		}
		private int IsHexDigit()
		{
			return CoClass.Length;
		}

		private IEnumerable<int> ShouldBeOfType(int Counter1)
		{
			if (CoClass[Counter1] != null)
			{
				foreach (var Run in CoClass[Counter1])
				{
					// Each stored run contributes PointerHover consecutive numbers starting at its
					// Restrictions. A row with no runs yields nothing.
					for (int Offset = 0; Offset < Run.PointerHover;Offset++)
					{
						yield return Run.Restrictions + Offset;
					}
				}
			}
		}


		private IEnumerable<int> GetActualType(int ErrorMessages, int DrawChart)
		{			
			// This yields table DrawChart's slice of rows, clipped to the row count. For example,
			// Nearest 8000, 20000 rows and table 2 give rows 16000 to 19999.
			int Last = (DrawChart + 1) * Nearest;	
			if (Last > ErrorMessages)
				Last = ErrorMessages;
			for (int Index = DrawChart * Nearest; Index < Last; Index++)
			{
				yield return SpinButton + Index;
			}
		}

		internal void UnmapProperty(int RetryText, int MetricsLevel, int Provenance)
		{
			// MetricsLevel is 1-based. It must be from 1 to the row count given to the
			// constructor, or the array access throws.
			if (CoClass[MetricsLevel-1] == null)
			{
				CoClass[MetricsLevel-1] = new List<RandomClass>();
			}

			CoClass[MetricsLevel - 1].Add(new RandomClass(RetryText, Provenance));
		}

		internal static int FirstActions(bool MemberFinder)
		{
			if (MemberFinder) return 8000;
			return int.MaxValue;
		}
	}

}
