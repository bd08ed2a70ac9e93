/*
 * Scanline subclass with no state of its own: GetNextNode copies an instance through the base
 * BeginMethod, CreateAnchor returns a blank one, and WriteAttribute fills options from base values
 * only.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <exclude/>
	internal class SystemSettings: Scanline
    {

        public SystemSettings GetNextNode()
        {
            SystemSettings Destination = new SystemSettings();
            BeginMethod(Destination);
            return Destination;
        }


        public override AbsFixture CreateAnchor()
        {
            return new SystemSettings();
        }

        protected override ChartSeriesOptions WriteAttribute()
        {
            return ChartSeriesOptions.FillDictionary(-1, BindNull(this.AbandonMessage), this.CreateKeyInput(this.AbandonMessage), null, null, null, true);
        }

        protected override bool PromptToDelete()
        {
            // Returns true, like DockObject and Source2, whereas BaseDto returns false.
            return true;
        }

        protected override void FindWord1(bool AutoCrop)
        {
            return;
        }
    }
}
