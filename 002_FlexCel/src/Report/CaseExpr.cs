/*
 * Holds a value type and a string, and writes a result into an Emitter through two entry points
 * that differ only in the value they leave behind. Each entry point first gets a record from the
 * emitter's ScrollMode when one is set, passing FnDo17 and the current CopyAborted. It then runs a
 * virtual step that fills the emitter. Finally it copies the new CopyAborted into that record and
 * calls FinishFetcher. Subclasses override the virtual steps and ResolveMeta, whose base versions
 * do nothing beyond ValueOr or return null.
 */
using System; using FlexCel.Core;

namespace FlexCel.Report
{
	#region CaseExpr
	[Alias("Object","TReportValue")]
    internal class CaseExpr : IDisposable
    {
        #region Private Members
        /// <summary>
        /// Returns null when the emitter has no ScrollMode. Otherwise ConvertInvoke runs before
        /// ToLines, so it sees CopyAborted as it was before FileDelete or LoadDialogRoot resets it.
        /// </summary>
        private EqualityUtil TestSpecDivide(Emitter GroupType)
        {
            EqualityUtil ret = null;
            if (GroupType.ScrollMode != null)
            {
                ret = GroupType.ScrollMode.ConvertInvoke(FnDo17, GroupType.CopyAborted);
                GroupType.ScrollMode.ToLines();
            }
            return ret;
        }
        #endregion

        #region Internal Members

        #region Properties

        #region Private Variables
        
        internal string FnDo17;
        internal TValueType DoAddTask;

		internal int TestRunner;
		
		#endregion
        #endregion

        internal CaseExpr(string ObjectIdValue, TValueType IsGroupJoin, int RegisterValue)
        {
            FnDo17 = ObjectIdValue;
            DoAddTask = IsGroupJoin;
            TestRunner = RegisterValue;
        }

        /// <summary>
        /// Clears CopyAborted and sets SENTINEL to DoAddTask. Both entry points read CopyAborted
        /// after this runs.
        /// </summary>
        internal void ValueOr(Emitter Flags32)
		{
			Flags32.CopyAborted = null;
			Flags32.SENTINEL = DoAddTask;
		}

        #endregion;

        #region virtual

        protected virtual void FileDelete(int BodyExpression, int CorThread, int IsFixedSize, int ServiceUris, Emitter ShowSelection)
        {
            ValueOr(ShowSelection);
        }

        protected virtual void LoadDialogRoot(int MainRuleSet, int Evening, int IsSecondary, int RawJson, Emitter TimeoutDefault)
        {
            ValueOr(TimeoutDefault);
            // Runs after ValueOr, so it replaces that null with ErrNA, and ErrNA is the value
            // OnDeleted copies into the record.
            TimeoutDefault.CopyAborted = TFlxFormulaErrorValue.ErrNA;
        }

        internal void RaiseEvents(int IsInvalid, int LastFinished, int IsEmptyChanged, int IdleWaitTime, Emitter NewRangeStop)
        {
            var ret = TestSpecDivide(NewRangeStop);
            FileDelete(IsInvalid, LastFinished, IsEmptyChanged, IdleWaitTime, NewRangeStop);

			// True only when TestSpecDivide found a ScrollMode. The record then gets the value
			// just written, and FinishFetcher follows the earlier ToLines on the same ScrollMode.
			if (ret != null)
			{
                ret.ExpandPos = NewRangeStop.CopyAborted;
                (NewRangeStop.ScrollMode).FinishFetcher();
			}
        }

        internal void OnDeleted(int BoolPrimitive, int SampleSize, int TimeFormatDays, int WebRootUrl, Emitter MySyntaxErrors)
        {
            var ret = TestSpecDivide(MySyntaxErrors); 
			LoadDialogRoot(BoolPrimitive, SampleSize, TimeFormatDays, WebRootUrl, MySyntaxErrors);

			if (ret != null)
			{
                ret.ExpandPos = MySyntaxErrors.CopyAborted;
                (MySyntaxErrors.ScrollMode).FinishFetcher();
			}
        }

        internal virtual TOneCellValue ResolveMeta(int SocketTimeout, int LocalBinding, int AnotherInt, int NameChanged, OAuthReporting ValueString, int OutputProp)
        {
            return null;
        }

        internal virtual TOneCellValue StaticProperty()
        {
            // Calls ResolveMeta with all-zero ints and a null OAuthReporting. In this class that
            // yields null.
            return ResolveMeta(0,0,0,0,null,0);
        }

        internal virtual PreludeScript TestBsonInt64()
        {
            return null;
        }

        #endregion


		#region Idisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty hook that Dispose calls with true. Subclasses can override it.
        /// </summary>
        protected virtual void Dispose(bool WindowSettings)
        {
        }
        #endregion
    }
	#endregion
}
