namespace FlexCel.Core
{
	// Members of ExcelFile that use the data connection model (TDataConnections and its enums). They build once those types do.
	public abstract partial class ExcelFile
	{
		public abstract TDataConnections GetDataConnections();
		public abstract void SetDataConnections(TDataConnections connections);
	}
}
