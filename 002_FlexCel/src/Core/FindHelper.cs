/*
 * Divides a sum of squared deviations from the mean by the count minus a fixed offset, making two
 * passes over the same arguments. The first pass, through PropertyKey.AddButton, yields a total
 * and a count that give the mean. The second pass evaluates each argument again with an
 * EndpointToken aggregator built from that mean. The offset kept in Registries is what Evaluate
 * passes as LayoutNames.
 */
namespace FlexCel.Core
{
internal sealed class FindHelper:  PropertyKey
{
	private readonly int Registries;
    internal FindHelper(int TrimTo, TParsedTokenKind WelcomeAboard, TFunctionAndCache IsConstrained, int Details, bool Bootstrapper):
		base(TrimTo, WelcomeAboard, IsConstrained, 0, Bootstrapper, false)
    {
		Registries = Details;
	}

	internal override object Evaluate(TParsedTokenList IsRunningDebug, TFormulaCellContext ErrorContext, TRangeAggregator CurrentQueue, TEvalState AsDouble, TEvaluationId RunTrotterStep)
	{
		return TestOrderBy(FArgCount, BlogUrlBox, Interfaces, SomeLocalTime, Registries, IsRunningDebug, ErrorContext, AsDouble, RunTrotterStep);
	}

	internal static object TestOrderBy(int RParToken, int JoinConditions, bool FooterView, bool XmlEncode, int LayoutNames, TParsedTokenList ToolWindow, TFormulaCellContext DirectionToken, TEvalState Unsafe, TEvaluationId Binary)
	{

		Evaluator AtW = XmlEncode? Evaluator.CenterThumb: Evaluator.SetKW;
		// The position taken here is handed to FillProperties after the first pass and before the
		// loop reads the arguments again.
		int SegmentId = ToolWindow.AssignTest();
		object Error4 = PropertyKey.AddButton(RParToken, JoinConditions, FooterView, XmlEncode, ToolWindow, DirectionToken, AtW, Unsafe, Binary, false, false);
		if (Error4 is TFlxFormulaErrorValue) return Error4;
		InputBehavior IDataRecordFixer = Error4 as InputBehavior;
		if (IDataRecordFixer == null) return TFlxFormulaErrorValue.ErrNA;
		if (IDataRecordFixer.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;

		ToolWindow.FillProperties(SegmentId);

		double Mean = IDataRecordFixer.TextBox / IDataRecordFixer.Count;
		double Result = 0;
		EndpointToken g = new EndpointToken(Mean, XmlEncode);
		double DD = 0;
		long n = 0;

		for (int i = JoinConditions; i < RParToken; i++)
		{
			object o = ToolWindow.EvaluateNextWith(DirectionToken, g, Unsafe, Binary);

			if (o is TFlxFormulaErrorValue) return o;

			// A plain number adds its own squared deviation, and an aggregated result adds its
			// TextBox total and Count. Example: values 2 and 4 with LayoutNames 1 give mean 3, DD
			// 2 and a result of 2 / (2 - 1) = 2.
			InputBehavior MoreBytes = o as InputBehavior;
			if (MoreBytes == null)
			{
				if (TParsedToken.TryHandleChar(o, out double This, DirectionToken.Dates1904))
				{
					DD+=(This - Mean)*(This - Mean);
					n++;
				}
				else return TFlxFormulaErrorValue.ErrValue;
			}
			else
			{
				if (MoreBytes.ViewBindings) return MoreBytes.FirstPage;

				DD += MoreBytes.TextBox;
				n += MoreBytes.Count;
			}
		}

		// A count no larger than LayoutNames, including zero, gives #DIV/0!.
		if (n - LayoutNames <= 0) return TFlxFormulaErrorValue.ErrDiv0;
		Result = DD/(n - LayoutNames);

		return Result;

	}

}
}
