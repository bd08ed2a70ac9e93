/*
 * Pairs an evaluation state with an evaluation id, so the two can be stored or passed as one
 * value.
 */
namespace FlexCel.Core
{
    internal struct MvxConsoleView
    {
        public TEvalState Constructor;

        public TEvaluationId AssessorInfo;

        public MvxConsoleView(TEvalState constructor, TEvaluationId assessorInfo)
        {
            this.Constructor = constructor;
            this.AssessorInfo = assessorInfo;
        }
    }
}
