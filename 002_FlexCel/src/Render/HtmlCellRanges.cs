/*
 * Records merged-cell ranges per column so that any cell can be mapped to the merged block
 * containing it. TestNone turns a range into a ValueResolver and files it under every column it
 * spans. In each column, a RegisterAbout keeps the ranges sorted by top row and unions any that
 * overlap in rows, widening the range as it merges. MapWithRemap4 then looks up the cell's column
 * and returns the containing block, or the single cell when none covers it.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	sealed class SetExpr
	{
		/// <summary>
		/// Key is a column number; every column a stored range spans gets its own entry.
		/// </summary>
		readonly internal Dictionary<int, RegisterAbout> RemoveButton = new Dictionary<int, RegisterAbout>();

		internal void TestNone(int r1, int c1, int r2, int c2)
		{
			if (r2 < r1 || c2 < c1) return; //Bad Merged cell.
			if (r1 == r2 && c1 == c2) return; //single cell. No need to add.

			//order merged cells so that no banding happens
			ValueResolver mc = new ValueResolver(r1, c1, r2, c2);
			ReadLongString(mc);
		}
		
		bool AppendLabel(int Action, out RegisterAbout o)
		{
			return RemoveButton.TryGetValue(Action, out o);
		}

		/// <summary>
		/// Merging can widen the range to the left, into columns this pass has already handled, so
		/// the whole pass repeats until a pass leaves the range unchanged.
		/// </summary>
		void ReadLongString(ValueResolver standaloneRegisters)
		{
			ValueResolver mc;
			do
			{
				mc = standaloneRegisters;

				// The upper bound is re-read on each iteration, so a range widened to the right
				// during the pass still reaches the new columns.
				for (int r = standaloneRegisters.AdditionalArgs; r <= standaloneRegisters.PathButton; r++)
				{
					RegisterAbout o;
					if (!AppendLabel(r, out o))
					{
						//not found in dictionary. Add a new element.
						o = new RegisterAbout();
						RemoveButton.Add(r, o);
					}
					o.NameContains(ref standaloneRegisters);
				}
			} while (mc != standaloneRegisters);
		}


		internal TXlsCellRange MapWithRemap4(int Extra, int LongDay)
		{
			RegisterAbout o;
			// A column with no merged ranges means the cell stands alone.
			if (!AppendLabel(LongDay, out o)) return new TXlsCellRange(Extra, LongDay, Extra, LongDay);

			return o.JTokenReader(Extra, LongDay);

		}
	}

	sealed class RegisterAbout
	{
		/// <summary>
		/// Sorted by top row, with no two entries overlapping in rows, which both binary searches
		/// rely on.
		/// </summary>
		readonly List<ValueResolver> Sizeof = new List<ValueResolver>();

		internal void NameContains(ref ValueResolver Example2Url)
		{
			if (Sizeof.Count == 0)
			{
				Sizeof.Add(Example2Url);
				return;
			}

			int insertLoc = -1;
			// Searches by top row only. When no entry has this top row, insertLoc is where the
			// range would go, and the scan starts at the entry before it, since that entry may
			// reach down into the new range.
			int binElement = Sizeof.BinarySearch(Example2Url);
			if (binElement < 0)
			{
				insertLoc = ~binElement;
				binElement = insertLoc - 1;
				if (binElement < 0) binElement = 0;
			}

			int replacingElement = -1;
			int currentElement = binElement;
			while (currentElement < Sizeof.Count)
			{
				ValueResolver curr = Sizeof[currentElement];
				// The row intervals intersect. For example, with the list [1-3],[10-12] and a new
				// range 2-11, entry 0 merges to 1-11 and stays at index 0; entry 1 then merges to
				// 1-12, overwrites index 0 and is removed.
				if (curr.NotEnoughQuota <= Example2Url.DomainPassword && curr.DomainPassword >= Example2Url.NotEnoughQuota)
				{
					//they are overlapping                    
					Example2Url.NotEnoughQuota = Math.Min(curr.NotEnoughQuota, Example2Url.NotEnoughQuota);
					Example2Url.DomainPassword = Math.Max(curr.DomainPassword, Example2Url.DomainPassword);
					Example2Url.AdditionalArgs = Math.Min(curr.AdditionalArgs, Example2Url.AdditionalArgs);
					Example2Url.PathButton = Math.Max(curr.PathButton, Example2Url.PathButton);

					if (replacingElement < 0) replacingElement = currentElement;
					Sizeof[replacingElement] = Example2Url; //replace the first element that intersects

					if (replacingElement == currentElement) currentElement++;
					else Sizeof.RemoveAt(currentElement);
					continue;
				}

				// A non-overlapping entry at the start position lies above the new range, so the
				// scan goes on; any later non-overlapping entry ends the merge run.
				if (currentElement == binElement) {currentElement++; continue; } //If the bin element is before our region, we continue fine.

				//Change was done. Just exit
				if (replacingElement < 0) Sizeof.Insert(insertLoc, Example2Url); //this must be done on the loop, because we are moving and deleting elements that we use here.
				return;

			}

			if (replacingElement < 0) Sizeof.Insert(insertLoc, Example2Url); //if we arrive here, we never inserted the element.
		}

		/// <summary>
		/// Returns what is the expanded cell range that corresponds to this cell.
		/// </summary>
		/// <param name="Alt1"></param>
		/// <param name="Partial"></param>
		/// <returns></returns>
		internal TXlsCellRange JTokenReader(int Alt1, int Partial)
		{
			// Only the top row is compared, so the column values in this key do not matter.
			ValueResolver c = new ValueResolver(Alt1, 1, Alt1, 1);
	
			int bin = Sizeof.BinarySearch(c);

			if (bin < 0)
			{
				bin = ~bin - 1;
				if (bin < 0) bin = 0;
			}

			// Tries the entry found and the one after it, returning the first whose rows contain
			// the cell's row.
			for (int i = bin; i <= bin + 1; i++)
			{
				TXlsCellRange mcr = TestInteger(Alt1, i) ;

				if (mcr != null) return mcr;
			}

			return new TXlsCellRange(Alt1, Partial, Alt1, Partial);
		}

		private TXlsCellRange TestInteger(int rowCo, int value)
		{
			if (value >= Sizeof.Count) return null;

			ValueResolver mc = Sizeof[value];
			if (mc.NotEnoughQuota <= rowCo && mc.DomainPassword >= rowCo)
				return new TXlsCellRange(mc.NotEnoughQuota, mc.AdditionalArgs, mc.DomainPassword, mc.PathButton);

			return null;
		}
	}

	struct ValueResolver : IComparable
	{
		internal int NotEnoughQuota;
		internal int DomainPassword;
		internal int AdditionalArgs;
		internal int PathButton;
		public ValueResolver(int Variance, int HeaderSearch, int DefaultLabel, int SessionData)
		{
			NotEnoughQuota = Variance;
			AdditionalArgs = HeaderSearch;
			DomainPassword = DefaultLabel;
			PathButton = SessionData;
		}

		/// <summary>
		/// Orders by top row alone, while equality compares all four bounds.
		/// </summary>
		public int CompareTo(object parameters)
		{
			if (!(parameters is ValueResolver)) return -1;
			ValueResolver c = (ValueResolver)parameters;
			return NotEnoughQuota.CompareTo(c.NotEnoughQuota);
		}


		public override bool Equals(object value)
		{
			if (!(value is ValueResolver)) return false;

			return (ValueResolver)value == this;
		}

		public override int GetHashCode()
		{
			return QSimCNOT.BitwiseOr(new int[] {NotEnoughQuota, AdditionalArgs, DomainPassword, PathButton});
		}

		public static bool operator ==(ValueResolver position, ValueResolver Other)
		{
			return position.NotEnoughQuota == Other.NotEnoughQuota &&
				position.DomainPassword == Other.DomainPassword &&
				position.AdditionalArgs == Other.AdditionalArgs &&
				position.PathButton == Other.PathButton;
		}

		public static bool operator !=(ValueResolver position, ValueResolver Other)
		{
			return !(position == Other);
		}
	}
}
