namespace FlexCel.Core
{
	// Members of ExcelFile that use the xlsx xml reader of XlsAdapter (UserData, InstanceProxy). They build once those types do.
	public abstract partial class ExcelFile
	{
		internal abstract FlexCel.XlsAdapter.InstanceProxy SetGamma(FlexCel.XlsAdapter.UserData arrayIndex);
	}
}
