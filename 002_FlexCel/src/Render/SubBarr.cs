/*
 * Tracks cell ranges per row in TxtPort so that a cell can be mapped back to the range that
 * contains it. DefineLabel registers a range on each of its rows, and GetChar looks up the entry
 * for a position.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class SubBarr
	{
		internal Dictionary<int, AsyncTagger> TxtPort;
		internal SubBarr()
		{
			TxtPort = new Dictionary<int, AsyncTagger>();
		}

		internal void DefineLabel(int PrimitiveValue, int Maximum, int MyList, int InnerStream)
		{
			// Inverted ranges and single-cell ranges are ignored and leave no entry.
			if (MyList < PrimitiveValue || InnerStream < Maximum) return;
			if (PrimitiveValue == MyList && Maximum == InnerStream) return;

			SystemInit DelegateHandler = new SystemInit(PrimitiveValue, Maximum, MyList, InnerStream);

			TestBinary(DelegateHandler);
		}

		private bool Rounding(int RouteCache, out AsyncTagger EnumBraceStyle)
		{
			return TxtPort.TryGetValue(RouteCache, out EnumBraceStyle);
		}

		private void TestBinary(SystemInit OutputProp)
		{
			SystemInit Original;
			do
			{
				Original = OutputProp;
				// Creates the row's entry on demand; ResolveSubs may replace OutputProp.
				for (int row = OutputProp.JsType; row <= OutputProp.EmptyView; row++)
				{
					AsyncTagger Bcl;
					if (!Rounding(row, out Bcl))
					{
						Bcl = new AsyncTagger();
						TxtPort.Add(row, Bcl);
					}

					Bcl.ResolveSubs(ref OutputProp);

				}
			} while (Original != OutputProp);
		}

		internal TXlsCellRange GetChar(int Deselect, int Flags64)
		{
			AsyncTagger Set;
			// The entry is found by the second argument; without an entry the result is the
			// one-cell range at the given position.
			if (!Rounding(Flags64, out Set))
			{
				return new TXlsCellRange(Deselect, Flags64, Deselect, Flags64);
			}
			return Set.ValidateYear(Deselect, Flags64);
		}
	}
}
