/*
 * Multiplies values together: evaluation runs the base with the ClassLayout.MockLog aggregator,
 * and Start4 folds each value into the running product.
 */
namespace FlexCel.Core
{
	internal class SettingList: PropertyKey
	{
		internal SettingList(int ptgPos, TParsedTokenKind wwAutoSort, TFunctionAndCache cellPos)
			: base(ptgPos, wwAutoSort, cellPos, 0, false, true)
		{
		}

		internal override object Evaluate(TParsedTokenList wwTimeout, TFormulaCellContext primaryColor, TRangeAggregator wwMatchLength, TEvalState radius, TEvaluationId wwCategory)
		{
			return base.Evaluate(wwTimeout, primaryColor, ClassLayout.MockLog, radius, wwCategory);
		}

		internal override void Start4(double result, ref double returnText, bool xStatus, TRangeAggregator specificRouteName)
		{
			// A true xStatus replaces the running value with result; otherwise result is
			// multiplied in, so after 2, the values 3 and 4 give 6 and then 24.
			if (!xStatus)	
			{
				returnText = returnText * result;
			}
			else
			{
				returnText = result;
			}
		}
	}
}
