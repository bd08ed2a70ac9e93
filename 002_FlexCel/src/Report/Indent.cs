/*
 * Contract with one method that maps a string to a ControlColor.
 */
namespace FlexCel.Report
{
    internal interface Indent
    {
	ControlColor GetManagedCopy(string SourceContext);
    }
}
