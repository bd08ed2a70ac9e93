/*
 * Shared base for tags that fold over a dataset's records. It holds a column index, the dataset
 * holder, an optional value expression, an optional filter expression and the filter's text.
 * Subclasses call DependsOnMsSql to decide whether to skip a record and CachePassword to read the
 * record's value.
 */
using FlexCel.Core;


using FlexCel.Report;
using FlexCel.Render;


namespace FlexCel.Report
{
	internal abstract class LabelStatement: SkipException
	{
		protected int Memento;
		[Borrower]
		protected PowerSetting ExeFileName;
		protected UrlStatus ClaimedId;
		protected UrlStatus CustomList;
		protected string Schedulers;
		protected LabelStatement(string Sub2ProperName, TOneCellValue RetryToolTip, PowerSetting FooterView, int IncludeMdc, UrlStatus TypeParameter, UrlStatus CurrentManager, string HandleColumn, TValueType County): base(Sub2ProperName, County, -1)
        {
			Memento = IncludeMdc;
			ExeFileName = FooterView;
			ClaimedId = TypeParameter;
			CustomList = CurrentManager;
			Schedulers = HandleColumn;
        }



		[return: Alias("TCellValue")]
        protected object CachePassword(AccessToken LetKeyword, int IsDocumentType, int AsString, int PossiblyEmpty, int CommentTags, TimerMessage IsOperator)
        {
            // With a value expression, the expression is evaluated for the current record using
            // TimesTriggered and EqualTo; without one, the shifted column index is read from the
            // cursor.
            if (ClaimedId != null)
            {
                return ClaimedId.ArrayEnum(IsDocumentType, AsString, PossiblyEmpty, CommentTags,
                    IsOperator.TimesTriggered, IsOperator.EqualTo);
            }
            int mergedLineIndex = CreateArgNames(IsOperator);

            return LetKeyword.ReturnPort(mergedLineIndex);
        }

		protected int CreateArgNames(TimerMessage AccessCode)
		{
			// A non-negative index is shifted by EqualTo, so Memento 2 with EqualTo 3 gives 5; -1
			// and other negative values come back unchanged.
			if (Memento >= 0) return Memento + AccessCode.EqualTo;
            return Memento;
		}

        protected bool DependsOnMsSql(AccessToken PrimaryKeySql, int FunctionToken, int LastMessage, int AutoCreate, int CurrentIndent, TimerMessage IsMasterResult)
        {
            // Without a filter, no record is skipped.
            if (CustomList == null) return false;

            bool r;
            // The filter result must be something TestUpdate accepts as a boolean, otherwise
            // ErrAggFilterMustReturnABooleanValue is raised with the filter text; a false result
            // returns true, which means skip.
            if (!NotFound.TestUpdate(CustomList.ArrayEnum(FunctionToken, LastMessage, AutoCreate, CurrentIndent,
                                          IsMasterResult.TimesTriggered, IsMasterResult.EqualTo), out r))
                FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, Schedulers);
            return !r;
        }

    }
}
