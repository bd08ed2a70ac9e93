/*
 * Stores a jagged table of MethodImpl patterns. Present looks up the item at position 0 to pick a
 * row, then tries that row's patterns in order, and the first one that matches rewrites the
 * matched items.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CompoundAssign : OAuthStrings
	{
		#region Private Variables
		private MethodImpl[][] Expand;
		#endregion

		#region Public Methods
		internal void CompileExpr(int DisabledMode)
		{
			Expand = new MethodImpl[DisabledMode][];
		}

		internal void TestMySql65(int TimeFormatDays, int RenderThreads)
		{
			Expand[TimeFormatDays] = new MethodImpl[RenderThreads];
		}

		internal void AssertLess(int CopiedFiles, int ServicePath, ushort[] MaxValueCount, ushort StickyVisible)
		{
			Expand[CopiedFiles][ServicePath] = new MethodImpl(MaxValueCount, StickyVisible);
		}
		#endregion

		#region Object Methods
		public override bool Present(ZoomTool FloatGlobalId, PartialFilter BindByName, int Writable, NewLineFinder UsageTypes, ushort RequestToken)
		{
			// GroupName comes from the base class. Its EvenPow result picks the row and must be
			// inside Expand, or nothing matches.
			int TokenId = GroupName.EvenPow(FloatGlobalId.WriteDateTime(0));
			if (TokenId < 0 || TokenId >= Expand.Length) return false;
			MethodImpl[] _currElements = Expand[TokenId];
			for (int i = 0; i < _currElements.Length; i++)
			{
				if (_currElements[i].GetNextElement(FloatGlobalId, 1, UsageTypes, RequestToken, out int WorkList))
				{
					// The rewrite covers LoopWhile.Length + 1 items, which is the first item plus
					// the pattern, with AliasRole as the value. WorkList, from GetNextElement,
					// also counts any skipped items.
					FloatGlobalId.RemapMany(0, WorkList, _currElements[i].LoopWhile.Length + 1, _currElements[i].AliasRole, UsageTypes, RequestToken);
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
