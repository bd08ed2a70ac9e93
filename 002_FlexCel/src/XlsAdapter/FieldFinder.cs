/*
 * Groups three references that ParseFilters sets back to null together.
 */
namespace FlexCel.XlsAdapter
{
	internal class FieldFinder
	{
		internal SeqEnumerator Authors;
		internal JsonOutputMode Field3;
		internal PopType UseProxy;

		internal void ParseFilters()
		{
			Authors = null;
			Field3 = null;
			UseProxy = null;
		}
	}
}
