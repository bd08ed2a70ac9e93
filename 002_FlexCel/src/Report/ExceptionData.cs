/*
 * A report enum with values 0 to 5 plus 1000 and 1001, declared out of numeric order.
 */
namespace FlexCel.Report
{
	internal enum ExceptionData
	{
		FileExtension = 1000,

		SigBlob = 2,

		GetOrPost = 4,

		InMeasure = 3,

		MessageBuffer = 5,

		LocalBinding = 0,

		InternalField = 1,

		LabelToCfNode = 1001
	}
}
