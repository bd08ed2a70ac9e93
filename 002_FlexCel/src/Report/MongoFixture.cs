/*
 * Handles the ImgDelete value type: evaluation turns on the request's Metadata flag and then
 * defers to the base class.
 */
namespace FlexCel.Report
{
	#region ReportCopy X

	internal class MongoFixture : Endpoint
	{
		internal MongoFixture(string ExtraElements, TOneCellValue IsLeaf) : base(ExtraElements, TValueType.ImgDelete, -1)
		{
		}

		protected override void CtorNullStore(int Abbreviated, int ExtentCount, int AString, int NumberOfErrors, FieldGetter CancelRoute)
		{
			CancelRoute.Metadata = true;
			base.CtorNullStore(Abbreviated, ExtentCount, AString, NumberOfErrors, CancelRoute);
		}
	}
	#endregion

}
