/*
 * Record type that keeps neither Id nor Data; visiting it clears Context.Architecture, and
 * BalanceLeft writes a fixed record.
 */
namespace FlexCel.XlsAdapter
{
	internal class UnknownType:ScriptServices
	{
		internal UnknownType(int Id, byte[] Data)
		{
		}

		internal override void VisitKeywords(MongoIdentity Records, WrappingReader Reader, TFormulaKind Info, ref BindingContext Context)
		{
			Context.Architecture = null;
		}

		internal static void BalanceLeft(DenialReason Writer)
		{
			Writer.GetNextFolding(427, 2);
			Writer.NumberTest(1);
		}
		
		internal static int AssertDynamic()
		{
			return 6;
		}
	}
}
