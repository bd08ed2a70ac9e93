/*
 * Series object for a DataReportBase whose only extra state is an optional MatcherHelpers;
 * BeginMethod, CreateModel and CreateAnchor copy or create instances, and WriteAttribute builds
 * ChartSeriesOptions from base values only.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <exclude/>
	internal class DockObject: DataReportBase
    {
        internal MatcherHelpers CausedByTag;


        public override void BeginMethod(AbsFixture Relation)
        {
            base.BeginMethod(Relation);
            DockObject Destination = (DockObject)Relation;
            if (CausedByTag != null)
            {
                // The target gets the result of PathForView; a null CausedByTag leaves the
                // target's field as it was.
                Destination.CausedByTag = CausedByTag.PathForView();
            }
        }


        public DockObject CreateModel()
        {
            DockObject Destination = new DockObject();
            BeginMethod(Destination);
            return Destination;
        }


        public override AbsFixture CreateAnchor()
        {
            return new DockObject();
        }

        protected override ChartSeriesOptions WriteAttribute()
        {
            // Only the first three option slots come from base values; the three after them are
            // null.
            return ChartSeriesOptions.FillDictionary(-1, BindNull(this.AbandonMessage), this.CreateKeyInput(this.AbandonMessage), null, null, null, true);
        }

        protected override bool PromptToDelete()
        {
            return true;
        }

        protected override void FindWord1(bool NSDiag)
        {
            return;
        }
    }
}
