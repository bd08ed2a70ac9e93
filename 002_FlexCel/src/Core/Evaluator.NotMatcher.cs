/*
 * Gives DefaultImpl a single-row buffer: IsInputKey makes one row of RoleId slots, and
 * RouteWhatever stores each value at the given column of row 0.
 */
namespace FlexCel.Core
{
	sealed class NotMatcher : DefaultImpl
	{
		#region Constructor
		internal NotMatcher(int OfficeLocation, TParsedTokenKind LastChild, TFunctionAndCache InnerFormat) :
			base(OfficeLocation, LastChild, InnerFormat){}
		#endregion

		protected override object[,] IsInputKey(int RoleId)
		{
			return new object[1, RoleId];
		}

		protected override void RouteWhatever(object[,] Answers, int ReadWriteProp, object PapePolicies)
		{
			Answers[0, ReadWriteProp] = PapePolicies;
		}
	}
}
