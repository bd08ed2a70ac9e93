/*
 * Returns the first byte of the string as encoded by CastTask.ReadInput(0), as a byte. A null or
 * empty string gives ErrValue.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for PLCreator.
	/// </summary>
	internal sealed class PLCreator: NullSimpleType
	{
		internal PLCreator(TParsedTokenKind IntValue, TFunctionAndCache FilteredItems): base(IntValue, FilteredItems){}

        protected override object RightsFor(string MediaPath, bool Description)
        {
			if(MediaPath == null || MediaPath.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
            return CastTask.ReadInput(0).GetBytes(MediaPath)[0];
		}
    }
}
