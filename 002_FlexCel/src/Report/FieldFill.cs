/*
 * A contract with one method that maps a string argument to a ChainsawTarget.
 */
namespace FlexCel.Report
{
	internal interface FieldFill
	{
		ChainsawTarget TrickyCast1(string LoggerOrdinal);
	}
}
