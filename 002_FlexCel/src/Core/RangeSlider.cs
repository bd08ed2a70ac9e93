/*
 * An abstract token that hands all of its work to the SetChannel it is given. Evaluate and
 * ReadResolution forward to it with the same context, and GetUrlHelper asks the channel's shared
 * object to check the channel.
 */
namespace FlexCel.Core
{
	internal abstract class RangeSlider: TParsedToken
	{
		protected RangeSlider(int RegisterValue): base(RegisterValue){}

		internal override object Evaluate(SetChannel DrawChart, TFormulaCellContext AttributeType, TRangeAggregator BuiltInClient, TEvalState ValueUser, TEvaluationId OtherMethods)
		{
			return DrawChart.EvaluateNextWith(AttributeType, BuiltInClient, ValueUser, OtherMethods);
		}

		internal override object ReadResolution(SetChannel Javascript, TFormulaCellContext LogEvent, TEvalState Cached, TEvaluationId FSNormalize)
		{
			return Javascript.TestMonthShift(LogEvent, Cached, FSNormalize);
		}

		internal override bool GetUrlHelper(SetChannel StartTags)
		{
			return StartTags.GetShared().GetUrlHelper(StartTags);
		}
	}
}
