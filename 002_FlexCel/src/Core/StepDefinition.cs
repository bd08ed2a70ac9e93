using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Follows the pattern of MongoUtils, with its own mode passed to GetFirstBatch.
    /// </summary>
    internal class StepDefinition : OutputCache
    {
        internal StepDefinition(int JobStore, Connection IsToken, TheConstructor Localities)
            : base(JobStore, IsToken, Localities, 0, true, false)
        {
        }

        internal override object HasView(BookSearchItem Yesterday, CaseLabel Pipeline, AfterMapAction Cancelled, CompileTask LessThan, ToDoCommonUtil SASToken)
        {
            return GetFirstBatch(Yesterday, Pipeline, DtoObject.NoTasksInList, LessThan, SASToken, true);
        }
    }
}
