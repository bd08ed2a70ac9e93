/*
 * Bundles the objects that a drawing's records share, so each record only needs to hold one
 * reference. TDrawingRecord reads Payment as the container whose direct children are top-level
 * records.
 */
namespace FlexCel.XlsAdapter
{
	internal class TDrawingContext
	{
		internal int ImportLess;

		[FlexCel.Core.Borrower]
		internal ClientMap ListParent;

		[FlexCel.Core.Borrower]
		internal TypeTreeNode FirstQpcValue;

		[FlexCel.Core.Borrower]
		internal PreludeScript Payment;

		internal UlongParser CompileTasks;

		internal EventA IsHole;

		internal NewInitialize RandomLock;

		internal LogReader CharsUsed;

		internal VNodeFSM FixedText;

		internal TOptionButtonGroups IsEnumerated;

		internal TDrawingContext()
		{
		}

		/// <summary>
		/// The parameters isEnumerated and fixedText come in the reverse of their field order, and
		/// each is assigned to its field by name.
		/// </summary>
		internal TDrawingContext(int importLess, ClientMap listParent, TypeTreeNode firstQpcValue, PreludeScript payment, UlongParser compileTasks, EventA isHole, NewInitialize randomLock, LogReader charsUsed, TOptionButtonGroups isEnumerated, VNodeFSM fixedText)
		{
			ImportLess = importLess;
			ListParent = listParent;
			FirstQpcValue = firstQpcValue;
			Payment = payment;
			CompileTasks = compileTasks;
			IsHole = isHole;
			RandomLock = randomLock;
			CharsUsed = charsUsed;
			FixedText = fixedText;
			IsEnumerated = isEnumerated;
		}
	}
}
