/*
 * Abstract base for the range handlers above. Subclasses must implement OnFailed, CopyDatabase and
 * Test1747Case2, while IsBetween does nothing and TitleBar reports false unless overridden. The
 * two protected helpers only forward to TParsedToken and TExcelTypes.
 */
namespace FlexCel.Core
{
	[Alias("Object", "TFormulaValue")]
	internal abstract class TRangeAggregator
	{
		internal abstract object OnFailed(TFormulaCellContext IntoKeyword, string Wrapper, int FalseBool, int IsFamily, int Footer, int UnknownSender, int KbAnswer, int BeepCount, TEvalState ThrowError, TEvaluationId TokenDuration);
		internal abstract object CopyDatabase(object SessionMode, object NewRangeStop, bool Nickname);
		internal abstract object Test1747Case2(object[,] OnFound);

		internal virtual void IsBetween(TValueAndCount GetOnly, double Notnull)
		{
		}
		/// <summary>
		/// All six values go by ref, so the callee may rewrite the caller's variables.
		/// </summary>
		protected static void GetWikiById(ref int AllVariables, ref int TypeOfParsing, ref int ChunkNumber, ref int NavPage2, ref int LocalIndex, ref int DesiredWidth)
		{
			TParsedToken.SendRunnerPage(ref AllVariables, ref TypeOfParsing, ref ChunkNumber, ref NavPage2, ref LocalIndex, ref DesiredWidth);
		}

		protected static object AddIssue(object Select, bool ForwardMessage)
		{
			return TExcelTypes.ConvertToAllowedObject(Select, ForwardMessage);
		}

		internal virtual bool TitleBar => false;
	}
}
