/*
 * Reads its first argument as an array, turns it into a range with ParentPrivate.ApplyLimit, then
 * reads the second argument through that range and returns the resulting array.
 */
namespace FlexCel.Core
{
	#region using


	#endregion

	internal sealed class Shoppers: CSDemo
	{
		#region Properties
		internal Shoppers(OAuthProvider description, TrampolineSym macro) : base(2, description, macro)
		{
		}
		#endregion

		#region Methods

		internal override object
			TryGetType(ChangePassword mostType, DoubleOps findPerson, MisfireHandler definition, TEvalState howManyNames5, CodeTimer classParseData)
		{
			object[,] xvalues = mostType.PeekByte(findPerson, SeatTypeName.Operator, howManyNames5, classParseData) as object[,];
			if (xvalues == null)
				xvalues = new object[1, 1];
			ParentPrivate range = ParentPrivate.ApplyLimit(xvalues);
			if (range == null)
				return TFlxFormulaErrorValue.ErrNA;

			object yavalues = mostType.PeekByte(findPerson, range, howManyNames5, classParseData);

			if (yavalues is TFlxFormulaErrorValue)
				return (TFlxFormulaErrorValue)yavalues;

			object[,] yvalues = yavalues as object[,];

			// A second result that is not an array gives ErrNA.
			if (yvalues == null)
				return TFlxFormulaErrorValue.ErrNA;

			return yvalues;
		}
		#endregion
	} //Shoppers

}
