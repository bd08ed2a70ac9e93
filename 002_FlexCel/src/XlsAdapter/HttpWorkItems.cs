/*
 * Moves cell range bounds when a block of rows or columns shifts, and offsets a range held inside
 * another. PopulateStream updates rows first and then columns, using PerformHome for start bounds
 * and FindParents for end bounds. The column pass uses the row bounds saved before the row pass.
 * MergeOrigins shifts all four edges through ReadScopes, which throws when a bound passes the
 * sheet limit.
 */
namespace FlexCel.XlsAdapter
{
	internal static class HttpWorkItems
	{
		internal static void PopulateStream(FlexCel.Core.TXlsCellRange range_loc, FlexCel.Core.TXlsCellRange www_loc, int rows_loc, int cols_loc, int HomeRow_)
		{
            // Row bounds are saved here because the column pass must test containment against the
            // rows as they were before the row shift.
            int top = range_loc.Top;

			int bottom = range_loc.Bottom;

			PerformHome(ref range_loc.Top, www_loc.Top, FlexCel.Core.FlxConsts.Max_Rows, www_loc.RowCount, rows_loc, XlsErr.ErrTooManyRows, www_loc.Left, www_loc.Right, range_loc.Left, range_loc.Right);

			// The new end may not fall above the new top plus HomeRow_.
			FindParents(ref range_loc.Bottom, www_loc.Top, checked(range_loc.Top + HomeRow_), FlexCel.Core.FlxConsts.Max_Rows, www_loc.RowCount, rows_loc, www_loc.Left, www_loc.Right, range_loc.Left, range_loc.Right);

			PerformHome(ref range_loc.Left, www_loc.Left, FlexCel.Core.FlxConsts.Max_Columns, www_loc.ColCount, cols_loc, XlsErr.ErrTooManyColumns, www_loc.Top, www_loc.Bottom, top, bottom);

			FindParents(ref range_loc.Right, www_loc.Left, range_loc.Left, FlexCel.Core.FlxConsts.Max_Columns, www_loc.ColCount, cols_loc, www_loc.Top, www_loc.Bottom, top, bottom);
		}

		private static void PerformHome(ref int start_loc, int first_loc, int max_loc, int count_loc, int cantr_loc, XlsErr code_loc, int otherFirst_loc, int otherLast_loc, int rangeFirst_loc, int rangeLast_loc)
		{
			// A range that does not lie wholly between the other axis's bounds is left unchanged.
			if (rangeFirst_loc < otherFirst_loc || rangeLast_loc > otherLast_loc) return;

			if (start_loc >= first_loc)
			{
				// Example: with first 5, count 2, cantr -3 and start 6, start becomes 0 and is
				// then clamped up to 5.
				start_loc = checked(start_loc + count_loc * cantr_loc);
				if (start_loc > max_loc)
					XlsMessages.ThrowException(code_loc, checked(start_loc + 1), checked(max_loc + 1));
				if (start_loc < first_loc) start_loc = first_loc;
				if (start_loc < 0) start_loc = 0;
			}
		}

		private static void FindParents(ref int end_loc, int first_loc, int start_loc, int max_loc, int count_loc, int cantr_loc, int otherFirst_loc, int otherLast_loc, int rangeFirst_loc, int rangeLast_loc)
		{
			if (rangeFirst_loc < otherFirst_loc || rangeLast_loc > otherLast_loc) return;

			if (end_loc >= first_loc)
			{
				// An end already at the sheet limit stays there under a negative shift, so a range
				// reaching the last row or column keeps reaching it.
				if ((end_loc < max_loc) || (cantr_loc >= 0))
					end_loc = checked(end_loc + count_loc * cantr_loc);

				if (end_loc > max_loc) 
					end_loc = max_loc;
				if (end_loc < start_loc) 
					end_loc = start_loc;
			}
		}

		internal static void MergeOrigins(FlexCel.Core.TXlsCellRange e_loc, FlexCel.Core.TXlsCellRange f_loc, int i, int j)
		{
			if (e_loc.Top < f_loc.Top || e_loc.Bottom > f_loc.Bottom || e_loc.Left < f_loc.Left || e_loc.Right > f_loc.Right)
				return;

			// With f.Top 3 and i 10, y is 7, so e.Top 4 becomes 11.
			int y = checked(i - f_loc.Top);
			int x = checked(j - f_loc.Left);

			ReadScopes(ref e_loc.Top, y, FlexCel.Core.FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			ReadScopes(ref e_loc.Bottom, y, FlexCel.Core.FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
			ReadScopes(ref e_loc.Left, x, FlexCel.Core.FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			ReadScopes(ref e_loc.Right, x, FlexCel.Core.FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
		}

		private static void ReadScopes(ref int value_loc, int offset_loc, int max_loc, XlsErr code_loc)
		{
            value_loc = checked(value_loc + offset_loc);
            if (value_loc > max_loc) 
				XlsMessages.ThrowException(code_loc, checked(value_loc + 1), checked(max_loc + 1));
		}
	}
}
