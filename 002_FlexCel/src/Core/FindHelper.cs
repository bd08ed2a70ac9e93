namespace FlexCel.Core
{
internal sealed class FindHelper:  ProfilingLevel
{
	private readonly int Registries;
    /// <summary>
    /// Details is the divisor offset: the sum of squared deviations is divided by n minus this
    /// value.
    /// </summary>
    internal FindHelper(int TrimTo, MyController WelcomeAboard, TwoEndpoint IsConstrained, int Details, bool Bootstrapper):
		base(TrimTo, WelcomeAboard, IsConstrained, 0, Bootstrapper, false)
    {
		Registries = Details;
	}

	internal override object FindFieldProps(BlueFunction IsRunningDebug, Operator ErrorContext, HeadResponse CurrentQueue, SpecialsBag AsDouble, GreenFoo RunTrotterStep)
	{
		return TestOrderBy(IsDecrement, BlogUrlBox, Interfaces, SomeLocalTime, Registries, IsRunningDebug, ErrorContext, AsDouble, RunTrotterStep);
	}

	internal static object TestOrderBy(int RParToken, int JoinConditions, bool FooterView, bool XmlEncode, int LayoutNames, BlueFunction ToolWindow, Operator DirectionToken, SpecialsBag Unsafe, GreenFoo Binary)
	{

		// XmlEncode picks how the argument values are gathered for both passes.
		Always AtW = XmlEncode? Always.CenterThumb: Always.SetKW;
		int SegmentId = ToolWindow.CompilePrelude();
		// First pass collects the total and count to get the mean; the second pass below sums
		// squared deviations from it.
		object Error4 = ProfilingLevel.AddButton(RParToken, JoinConditions, FooterView, XmlEncode, ToolWindow, DirectionToken, AtW, Unsafe, Binary, false, false);
		if (Error4 is TFlxFormulaErrorValue) return Error4;
		InputBehavior IDataRecordFixer = Error4 as InputBehavior;
		if (IDataRecordFixer == null) return TFlxFormulaErrorValue.ErrNA;
		if (IDataRecordFixer.ToDelete <= 0) return TFlxFormulaErrorValue.ErrDiv0;

		// Rewinds the argument stream to the saved position so the arguments are read again.
		ToolWindow.ReadCss(SegmentId);

		double Mean = IDataRecordFixer.TextBox / IDataRecordFixer.ToDelete;
		double Result = 0;
		EndpointToken g = new EndpointToken(Mean, XmlEncode);
		double DD = 0;
		long n = 0;

		for (int i = JoinConditions; i < RParToken; i++)
		{
			object o = ToolWindow.GetByLocalName(DirectionToken, g, Unsafe, Binary);

			if (o is TFlxFormulaErrorValue) return o;

			InputBehavior MoreBytes = o as InputBehavior;
			if (MoreBytes == null)
			{
				if (ResourceLoader.DoMaxima(o, out double This, DirectionToken.DirectCall))
				{
					// Example: values 2, 4, 6 give mean 4 and DD = 4+0+4 = 8; with an offset of 1
					// the result is 8/2 = 4.
					DD+=(This - Mean)*(This - Mean);
					n++;
				}
				else return TFlxFormulaErrorValue.ErrValue;
			}
			else
			{
				if (MoreBytes.ViewBindings) return MoreBytes.FirstPage;

				// Block results already hold a sum of squared deviations and a count, so they are
				// added directly.
				DD += MoreBytes.TextBox;
				n += MoreBytes.ToDelete;
			}
		}

		// Too few values for the offset, for example one value with an offset of 1, gives #DIV/0!.
		if (n - LayoutNames <= 0) return TFlxFormulaErrorValue.ErrDiv0;
		Result = DD/(n - LayoutNames);

		return Result;

	}

}
}
