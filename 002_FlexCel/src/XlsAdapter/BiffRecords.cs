/*
 * Defines a record type whose constructor passes an int to CompileHogan and stores the byte array
 * and OptionValue in the inherited ConsumerId and Delicious. It also defines three subclasses that
 * only forward constructor arguments; HavingClause alone exposes one derived value.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	#pragma warning disable 1591

	internal class AccountStrings : CompileHogan
	{
		internal AccountStrings(int Jobname, byte[] IsSized, OptionValue SkipReason): base(Jobname)
		{
			ConsumerId = IsSized;
			Delicious= SkipReason;
		}
	}

	internal class UintParser : AccountStrings
	{
        internal UintParser(int PreviousTool, byte[] ExitToken, OptionValue FixedToken) :
            base(PreviousTool, ExitToken, FixedToken)
        {
        }
    }

	internal class SubItemDto : AccountStrings
	{
		internal SubItemDto(int GrandParent, byte[] ParsedFile, OptionValue AbsoluteUrl):base(GrandParent, ParsedFile, AbsoluteUrl) {}
	}

	internal class HavingClause : AccountStrings
	{
		internal HavingClause(int IsModifiable, byte[] AppliesTo, OptionValue PageBytes):base(IsModifiable, AppliesTo, PageBytes) {}

		/// <summary>
		/// Calls the inherited RenderZoomIn with argument 4 on each read; nothing is cached.
		/// </summary>
		internal int FontStyle { get { return RenderZoomIn(4); }}
	}
}
