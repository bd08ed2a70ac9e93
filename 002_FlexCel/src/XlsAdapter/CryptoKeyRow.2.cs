using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Sorted, non-overlapping column ranges for one row, each item covering LiteralContent to
	/// LeftPadding inclusive and bounded by CurrentTarget.
	/// </summary>
	internal class CryptoKeyRow<T> where T: TypeOfField, new()
	{
		private List<T> LoggerName;
		private int CurrentTarget;

		public CryptoKeyRow(int MaxVersion)
		{
			CurrentTarget = MaxVersion;
			LoggerName = new List<T>();
		}

		/// <summary>
		/// Binary search on range start; returns the index on an exact match, otherwise the bitwise
		/// complement of the insertion point, so a negative result means not found.
		/// </summary>
		private int TestKeepTemp(int IsCapped)
		{
			int low = 0;
			int high = LoggerName.Count - 1;


			while (low <= high)
			{
				int median = (low + high) / 2;

				int CompVal = LoggerName[median].LiteralContent;
				if (CompVal < IsCapped)
					low = median + 1;
				else if (CompVal > IsCapped)
					high = median - 1;
				else
					return median;
			}
            return ~low;
		}


		/// <summary>
		/// Returns the range containing the column, or null; UseRegex is always set to the index of
		/// the range that starts at or before the column, or -1 when none does.
		/// </summary>
		internal T IsAltGr(int IsProcessed, out int UseRegex)
		{
			UseRegex = 0;
			if (IsProcessed < 0 || IsProcessed > CurrentTarget) return null;

			UseRegex = TestKeepTemp(IsProcessed);

			if (UseRegex >= 0) return LoggerName[UseRegex];

			// Step back to the range before the insertion point. For example, starts 1 and 5 with
			// column 3 give ~2 - 1 = 1... actually the complement ~(~2) is 2, minus 1 gives index
			// 0, the range starting at 1.
			UseRegex = ~UseRegex - 1;

			if (UseRegex >= 0 && UseRegex < LoggerName.Count && LoggerName[UseRegex].LiteralContent <= IsProcessed && LoggerName[UseRegex].LeftPadding >= IsProcessed) return LoggerName[UseRegex];

			return null;
		}

		/// <summary>
		/// Adds a range, clamping it to 0..CurrentTarget, merging it with equal neighbours when
		/// CastNegation agrees, and trimming or removing overlapped ranges so the list stays sorted
		/// and disjoint.
		/// </summary>
		internal void GetVersions(T RecurMismatch)
		{
			if (RecurMismatch.LiteralContent < 0) RecurMismatch.LiteralContent = 0;
			if (RecurMismatch.LeftPadding > CurrentTarget) RecurMismatch.LeftPadding = CurrentTarget;

			int Pos;
			T Current = IsAltGr(RecurMismatch.LiteralContent, out Pos);

			//If one before is an exact match, we have to remove it and mixt it with the new one.
			if (Pos >= 0 && LoggerName[Pos].LeftPadding == RecurMismatch.LiteralContent - 1 )
			{
				if (LoggerName[Pos].CastNegation(RecurMismatch)) Current = LoggerName[Pos];
			} 
			
			// Checks the range before Pos too, because the lookup may have landed one item past an
			// adjacent equal range.
			if (Pos >= 1 && LoggerName[Pos-1].LeftPadding == RecurMismatch.LiteralContent - 1)
			{
				if (LoggerName[Pos - 1].CastNegation(RecurMismatch))
				{
					Pos--;
					Current = LoggerName[Pos];
				}
			} 
			
			if (RecurMismatch.CastNegation(Current))
			{
				Current.LeftPadding = Math.Max(Current.LeftPadding, RecurMismatch.LeftPadding);
				RecurMismatch = Current;
			}
            else
			{
				// Cuts the old range around the new span before inserting, so no two ranges
				// overlap.
				if (Current != null) TestPut(Current, ref Pos, RecurMismatch.LiteralContent, RecurMismatch.LeftPadding);
				Pos++;
				LoggerName.Insert(Pos, RecurMismatch); //We will join later if it is needed.
			}
			
            
            //Now this is where our value will fall after CheckPut.
			// Extend all next ones, removing/changing whatever is there.
			for (int i = Pos + 1; i < LoggerName.Count; i++)
			{
				if (LoggerName[i].LeftPadding <= RecurMismatch.LeftPadding)
				{
					LoggerName.RemoveAt(i);
					i--;
				}
				else
					if (LoggerName[i].LiteralContent <= RecurMismatch.LeftPadding + 1)
				{
					if (LoggerName[i].CastNegation(RecurMismatch))
					{
						RecurMismatch.LeftPadding = LoggerName[i].LeftPadding;
						LoggerName.RemoveAt(i);
						//No need to process the rest, because the list is already compressed.
						break;
					}
					else
					{
						LoggerName[i].LiteralContent = RecurMismatch.LeftPadding + 1;
						if (LoggerName[i].LeftPadding < LoggerName[i].LiteralContent) LoggerName.RemoveAt(i); //The object only added to know were was the end of this one.
						//No need to process the rest, because the list is already compressed.
						break;
					}
				}
				else
					//We do not modify other items here, so the list is compressed and we don't need to check the rest.
					break;
			}
		}

		internal T TypeChar(int ConnectTimeout)
		{
			int Pos;
			return IsAltGr(ConnectTimeout, out Pos);
		}

		internal T SetEndpoint(int HasMethods)
		{
			return LoggerName[HasMethods];
		}

		/// <summary>
		/// Removes all items in the row.
		/// </summary>
		internal void ReadXmlIdent()
		{
			LoggerName.Clear();
		}

		/// <summary>
		/// Removes all columns between c1 and c2 inclusive, and move all the ones after by c2-c1+1 positions..
		/// </summary>
		internal void NDCTest2(int TimeLocked, int HeaderView)
		{
			int c2 = TimeLocked + HeaderView - 1;
			int Pos;
			T Current = IsAltGr(TimeLocked, out Pos);

			if (Current != null) TestPut(Current, ref Pos, TimeLocked,c2);

			int itemsToClear = 0;
            for (int i = Pos + 1; i < LoggerName.Count; i++)
			{
				if (LoggerName[i].LeftPadding <= c2)
				{
					itemsToClear++;
					continue;
				}

				// Ranges past CurrentTarget are not moved down, and a start is never pulled below
				// the deleted column.
				if (LoggerName[i].LiteralContent <= CurrentTarget) LoggerName[i].LiteralContent -= HeaderView;
				if (LoggerName[i].LiteralContent < TimeLocked) LoggerName[i].LiteralContent = TimeLocked;

				if (LoggerName[i].LeftPadding < CurrentTarget - 1) LoggerName[i].LeftPadding -= HeaderView; //Dont move the first empty one if it is the last item...
			}
			if (itemsToClear > 0) LoggerName.RemoveRange(Pos + 1, itemsToClear);

			//Now try to join current and the one after.
			if (Pos >= 0 && Pos + 1 < LoggerName.Count && LoggerName[Pos].LeftPadding + 1 == LoggerName[Pos + 1].LiteralContent)
			{
                if (LoggerName[Pos].CastNegation(LoggerName[Pos + 1]))
				{
					LoggerName[Pos].LeftPadding = LoggerName[Pos + 1].LeftPadding;
					LoggerName.RemoveAt(Pos + 1);
				}
			}
		}

		
		/// <summary>
		/// Opens CanGet empty columns at BaseText; a range that straddles BaseText is split so only
		/// its right part moves.
		/// </summary>
		internal void ReadSymbol(int BaseText, int CanGet)
		{
			int Pos;
			T Current = IsAltGr(BaseText, out Pos);

			if (Current != null)
			{
				if (Current.LiteralContent < BaseText)
				{
					//In this case, we have to take into consideration the current object, since it will not be altered, and we have to breakup it as is.
					T xc = (T)Current.WriteModifiers(); 
					xc.LiteralContent = BaseText;
					LoggerName.Insert(Pos + 1, xc);
					Current.LeftPadding = BaseText - 1;
				}
				else
					Pos--;  //TF at pos will be placed before the inserted hole.
			}

			for (int i = LoggerName.Count - 1; i > Pos; i--)
			{
				LoggerName[i].LiteralContent += CanGet;
				LoggerName[i].LeftPadding += CanGet;
			}
		}

		/// <summary>
		/// Number of items in the row.
		/// </summary>
		internal int IsOriginalFile
		{
			get
			{
				return LoggerName.Count;
			}
		}
		internal void DoParse(CryptoKeyRow<T> ServiceUris)
		{
			for (int i = 0; i < ServiceUris.IsOriginalFile; i++)
			{
				LoggerName.Add((T)ServiceUris.SetEndpoint(i).WriteModifiers());
			}
		}

		/// <summary>
		/// Walks MaxColor columns from ConsumerSecret, copying existing ranges and creating the
		/// gaps through ShouldBeMapped, then applies IsUnmanaged to each piece and adds it back. A
		/// null result from ShouldBeMapped leaves that gap empty.
		/// </summary>
		internal void ParameterNames(int ConsumerSecret, int MaxColor, Action<T> IsUnmanaged, FlexCel.Core.Func<int, int, T> ShouldBeMapped)
		{
			int pos;
			T Current = IsAltGr(ConsumerSecret, out pos);
			
			int c = ConsumerSecret;
			while (c <= MaxColor)
			{
				int newC2;
				T otherNew;
				if (Current == null)
				{
					if (pos + 1 < IsOriginalFile)
						newC2 = Math.Min(LoggerName[pos + 1].LiteralContent - 1, MaxColor);
					else
						newC2 = MaxColor;

					otherNew = ShouldBeMapped.Invoke(c, newC2);
				}
				else
				{
					newC2 = Math.Min(Current.LeftPadding, MaxColor);
					otherNew = (T)Current.WriteModifiers();
					otherNew.LiteralContent = c;
					otherNew.LeftPadding = newC2;
				}

				if (otherNew != null)
				{
					IsUnmanaged.Invoke(otherNew);
					GetVersions(otherNew);

					//Sometimes by the changes we add things will be at the wrong place, so we will skip them
					if (pos >= LoggerName.Count) pos = LoggerName.Count - 1;
					// GetVersions can merge or remove items, so pos is moved back to the last
					// range starting at or before c.
					for (;pos > 0 && LoggerName[pos].LiteralContent > c; pos--);
					for (;pos + 1 < LoggerName.Count && LoggerName[pos + 1].LiteralContent <= c; pos++);
				}

				c = newC2 + 1;
				Current = null;
				if (pos + 1 < LoggerName.Count && c >= LoggerName[pos + 1].LiteralContent) 
				{
					pos++;
					Current = LoggerName[pos];
				}
			}
		}

		/// <summary>
		/// Clears columns LanguageVendor..IsPositive, removing fully covered ranges and moving the
		/// start of the next one to IsPositive + 1.
		/// </summary>
		internal void EndOfLine4(int LanguageVendor, int IsPositive)
		{
			int Pos;
			T Current = IsAltGr(LanguageVendor, out Pos);
			if (Current != null) TestPut(Current, ref Pos, LanguageVendor, IsPositive);
            Pos++;

			//Now remove all cells before
			int itemsToClear = 0;
            for (int i = Pos; i < LoggerName.Count; i++)
			{
				if (LoggerName[i].LeftPadding > IsPositive) break;
				itemsToClear++;
			}
			if (itemsToClear > 0) LoggerName.RemoveRange(Pos, itemsToClear);

			//Adjust the left column
			if (Pos >= LoggerName.Count) return; //we are at the end.
			Current = LoggerName[Pos];
			if (Current.LiteralContent < IsPositive + 1) Current.LiteralContent = IsPositive + 1;
		}

		/// <summary>
		/// Removes CloseCount..TabsToSpaces from one range, keeping its left part, a copy for the
		/// right part, or neither; InputItems is decremented when the item's own left part does not
		/// stay in place.
		/// </summary>
		private void TestPut(T AllFoldings, ref int InputItems, int CloseCount, int TabsToSpaces)
		{
			if (AllFoldings.LiteralContent < CloseCount)
			{
				if (AllFoldings.LeftPadding > TabsToSpaces)
				{
					T tNew = (T)AllFoldings.WriteModifiers();
					tNew.LiteralContent = TabsToSpaces + 1;

					LoggerName.Insert(InputItems + 1, tNew);
				}
				AllFoldings.LeftPadding = CloseCount - 1;
			}
			else
			{
				//The item is covered by the given range. not even the upper part will be visible so we delete it.
				if (AllFoldings.LeftPadding > TabsToSpaces)
					AllFoldings.LiteralContent = TabsToSpaces + 1;
				else
					LoggerName.RemoveAt(InputItems);
				InputItems--;
			}
		}

		/// <summary>
		/// Hides the column speficied, so it will not be visible.
		/// </summary>
		internal void ReduceBigInt(int AnotherValue, int HasAutoIncPK)
		{
			//Check if the cell is hidden
			T Current = TypeChar(AnotherValue);
			if (HasAutoIncPK >= 0 && HasAutoIncPK <= CurrentTarget)
			{
				if (Current == null) EndOfLine4(HasAutoIncPK, HasAutoIncPK);
				else
				{
					T cHidden = (T)Current.WriteModifiers();
					cHidden.LiteralContent = HasAutoIncPK;
					cHidden.LeftPadding = HasAutoIncPK;
					GetVersions(cHidden);
				}
			}

			//remove this cell and everythin until it.
			EndOfLine4(AnotherValue, AnotherValue);
		}

		/// <summary>
		/// Move all columns after FirstColumn one position to the right or left. if col is less than zero, move one to the left.
		/// </summary>
		internal void EqualsAny(int TextVersion, int OutlineWidth)
		{
			T Current = TypeChar(TextVersion);
			// Targets outside 0..CurrentTarget are ignored.
			if (OutlineWidth < 0 || OutlineWidth > CurrentTarget) return; //Can not shift.

			if (Current != null)
			{
				T cHidden = (T)Current.WriteModifiers();
				cHidden.LiteralContent = OutlineWidth;
				cHidden.LeftPadding = OutlineWidth;
				GetVersions(cHidden);
			}
			else
			{
				EndOfLine4(OutlineWidth, OutlineWidth);
			}
		}
	}
}
