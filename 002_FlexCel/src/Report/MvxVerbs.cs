/*
 * Evaluates a stored ResolveContext at the current position, passing the context's FullVersion and
 * DesaturateOp, and writes the result to the caller's context. Comeback returns the value produced
 * by the ResolveContext's ValidateDate.
 */
using FlexCel.Core;
using FlexCel.Report.DataMaps;

namespace FlexCel.Report
{
	internal class MvxVerbs: FuncBuilder
	{
		private ResolveContext OperatorRole;

		internal MvxVerbs(string Street2, TOneCellValue JoinExpression, ResolveContext ResponseLength)
			:base(Street2, TValueType.Evaluate, -1)
		{
			OperatorRole = ResponseLength;
		}

		protected override void MyMethod(int GotDefault, int IsArbiter, int OnFailure, int AutoSort, XmlFoldStart IsDead)
		{
			IsDead.AdoAdapter = OperatorRole.CreateEvents(GotDefault, IsArbiter, OnFailure, AutoSort, IsDead.FullVersion, IsDead.DesaturateOp);
			IsDead.GenericMi = Chunk;
		}

		internal override TOneCellValue Comeback()
		{
			return OperatorRole.ValidateDate();
		}
	}
}
