/*
 * Base for PDF objects that lazily reserve one object id. GetCodePage reserves it on first call
 * unless Function is true, and NormalizeLine opens an object with that id.
 */
namespace FlexCel.Pdf
{
	internal abstract class Evaluator : Required
	{
        private int SourceSpanVar = -1;

        internal Evaluator()
		{}
        internal virtual int GetCodePage(JsonLists TriggerKey, Watcher HandlerEnd, bool Function)
		{
			// Returns -1 without reserving an id, leaving SourceSpanVar untouched.
			if (Function) return -1;

            if (SourceSpanVar < 0)
			{
                SourceSpanVar = HandlerEnd.ForJob();
			}

            return SourceSpanVar;
		}
        /// <summary>
        /// Needs GetCodePage to have reserved the id first; otherwise SourceSpanVar is still -1.
        /// </summary>
        protected void NormalizeLine(JsonLists LogOnToolTip, Watcher IsJson)
		{
            SpecialMessage.GetTextRun(IsJson, LogOnToolTip, SourceSpanVar);
            Required.SpecTestDivInt(LogOnToolTip);
		}
        protected static void RemovePair(JsonLists MyCollection, Watcher PoolCount)
		{
            Required.MixinWithArgs(MyCollection);
            SpecialMessage.UpdateToken(MyCollection);
		}
        internal virtual void EnsureIndexes(JsonLists Usings)
		{}

		internal abstract void GetDoubleValue(JsonLists ContextInfo, Watcher ScopeVariables, LoginFixture Attendee);
	}
}
