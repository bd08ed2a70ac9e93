/*
 * Groups three property objects read from one file; Combine sets all three references back to
 * null.
 */
namespace FlexCel.XlsAdapter
{
	internal class Outline
	{
		internal LeafUOct IgnoreFinal;
		internal Generics ExpandPos;
		internal TriggerStatus ColumnCode;

		internal void Combine()
		{
			IgnoreFinal = null;
			ExpandPos = null;
			ColumnCode = null;
		}
	}
}
