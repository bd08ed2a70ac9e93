/*
 * Passes the id and prefix through to HelperResult and adds nothing else.
 */
namespace FlexCel.Pdf
{
	internal abstract class SQLiteCommand : HelperResult
	{
        protected SQLiteCommand(int id, TPdfToken prefix)
            : base(id, prefix)
		{
		}
	}
}
