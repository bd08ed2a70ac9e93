/*
 * Holds fixed-size per-index state: a flag for each index, and a counter for each index that
 * CreateTestCase raises from a start index to the end. The size passed to the constructor fixes
 * both arrays, and Models returns it.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class GcStats
	{
		private readonly bool[] RightPadding;
		private readonly int[] SignInButton;
		[Borrower]
		internal readonly TokenRegistry DbLock;
		[Borrower]
		internal readonly DateAuto Inflight;
		private readonly int LineText;

		/// <summary>
		/// If Cell Count is 0, this is used to set the correct dim.
		/// </summary>
		internal bool CachedResults;

		internal GcStats(int ForeignKeysSql, TokenRegistry LChevronToken, DateAuto OriginalString)
		{
			RightPadding = new bool[ForeignKeysSql];
			SignInButton = new int[ForeignKeysSql];
			LineText = ForeignKeysSql;
			this.DbLock = LChevronToken;
			this.Inflight = OriginalString;
			CachedResults = false;
		}

		internal bool SetConstructor(int Contact)
		{
			return RightPadding[Contact];
		}

		internal void ThrowIfFrozen(int ContentFormat)
		{
			RightPadding[ContentFormat] = true;
		}

		internal bool Favorited
		{
			get
			{
				// A size of zero would make Pos -1, so that case returns false first.
				if (LineText <= 0) 
					return false;
				int Pos = LineText - 1;
				if (Pos < 0) 
					return false;
				return SignInButton[Pos] != 0;
			}
		}

		/// <summary>
		/// With size 5, calls with 2 and then 4 leave counters 0,0,1,1,2, and Favorited becomes
		/// true.
		/// </summary>
		internal void CreateTestCase(int RotationX)
		{
			for (int I = RotationX; I < LineText; I++)
			{
				SignInButton[I]++;
			}
		}

		internal int IsLocalPngUrl(int ClientPassword)
		{
			return SignInButton[ClientPassword];
		}

		internal int Models
		{
			get
			{
				return LineText;
			}
		}
	}
}
