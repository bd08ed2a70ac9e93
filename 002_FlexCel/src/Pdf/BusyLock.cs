/*
 * Matches three ushort sequences against the values of a CircularList around a start position:
 * AppFunc forward from it, InvokeMethod backward before it and UpperBounds forward after the
 * AppFunc match. Positions for which BrowserContext.CreateLogger returns true are stepped over
 * without using up a sequence element, and when ShortcutKey is set each read value is first mapped
 * through the ModuleMetadata for that part. The out value reports how far the forward match
 * reached.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class BusyLock
	{
		public ushort[] InvokeMethod;
		public ushort[] AppFunc;
		public ushort[] UpperBounds;
		public PlaceGeoJson[] QueryOrLambda;

		internal bool AddBehavior(CircularList ThreadStack, int ProductName, ModuleMetadata ObjectType, ModuleMetadata LastPoint, ModuleMetadata Deletions, bool ShortcutKey, BrowserContext Algorithm, ushort ShowBaseTypes, out int CommandScript)
		{
			CommandScript = 0;

			// With nothing skipped, the forward match needs position ProductName + AppFunc.Length
			// - 1; if TestOneDouble is true there, no match is possible.
			if (ThreadStack.TestOneDouble(ProductName + AppFunc.Length - 1)) return false;

			int i = 0;
			// Starts one before ProductName because the loop increments before reading.
			int Paren = ProductName - 1;
			while (i < AppFunc.Length)
			{
				Paren++;
				if (ThreadStack.TestOneDouble(Paren)) return false;

				ushort CheckChar = ThreadStack.TestOrWithAll(Paren);
				// A skipped value advances the position but not i.
				if (!Algorithm.CreateLogger(CheckChar, ShowBaseTypes))
				{
					if (ShortcutKey)
					{
						// With ShortcutKey set, a missing map means a mismatch.
						if (LastPoint == null) return false;
						CheckChar = LastPoint.DoInsert(CheckChar);
					}

					if (AppFunc[i] != CheckChar) return false;
					i++;
				}
			}

			if (InvokeMethod != null)
			{
				i = 0;
				// The backward part walks down from ProductName - 1, so InvokeMethod[0] is
				// compared with the nearest preceding value.
				int RBrace = ProductName - 1;
				while (i < InvokeMethod.Length)
				{
					RBrace--;
					if (ThreadStack.TestOneDouble(RBrace)) return false;

					ushort CheckChar = ThreadStack.TestOrWithAll(RBrace);
					if (!Algorithm.CreateLogger(CheckChar, ShowBaseTypes))
					{
						if (ShortcutKey)
						{
							if (ObjectType == null) return false;
							CheckChar = ObjectType.DoInsert(CheckChar);
						}

						if (InvokeMethod[i] != CheckChar) return false;
						i++;
					}
				}
			}

			if (UpperBounds != null)
			{
				if (ThreadStack.TestOneDouble(ProductName + AppFunc.Length + UpperBounds.Length - 1)) return false;

				// Resumes from the last forward position, so values skipped inside the forward
				// match are not reread.
				int Bra = Paren;
				i = 0;
				while (i < UpperBounds.Length)
				{
					Bra++;
					if (ThreadStack.TestOneDouble(Bra)) return false;

					ushort CheckChar = ThreadStack.TestOrWithAll(Bra);
					if (!Algorithm.CreateLogger(CheckChar, ShowBaseTypes))
					{
						if (ShortcutKey)
						{
							if (Deletions == null) return false;
							CheckChar = Deletions.DoInsert(CheckChar);
						}

						if (UpperBounds[i] != CheckChar) return false;
						i++;
					}
				}
			}

			// E.g. ProductName 5 and an AppFunc of 2 with nothing skipped leave Paren at 6, giving
			// 3; an empty AppFunc gives 1.
			CommandScript = Paren - ProductName + 2;
			return true;
		}
	}
}
