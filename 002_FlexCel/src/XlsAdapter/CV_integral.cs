namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The base of the records that are not kept as read but written from the workbook's own data, as the
	/// TEMPLATE record (<see cref="Sdfsdf"/>), which is only a flag of the workbook: such a class gives the
	/// record's writing and its size as static members.
	/// </summary>
	internal abstract class CV_integral
	{
	}
}
