/*
 * Series state that adds marker settings (KeyValueForm) to CachedRequest. Copying includes them,
 * the series-wide options under key -1 are built from CheckBlue and KeyValueForm, and per-point
 * options get a true misc flag.
 */
namespace FlexCel.XlsAdapter
{
    internal class TaskItem : CachedRequest
    {
        internal MemoryResponse KeyValueForm; 
        public override void Test1747Case2(TBlackWhiteMode Studio)
        {
                                base.Test1747Case2(Studio);var target = (TaskItem)Studio;
        if (KeyValueForm != null)
            target.KeyValueForm = KeyValueForm.MatchDelegate();
        
        }
        /// <summary>
        /// Clones by copying into a new instance; the base copy fills the shared fields before
        /// KeyValueForm.
        /// </summary>
        public TaskItem LogicalAndTest()
        {
        TaskItem copy = new TaskItem();
        Test1747Case2(copy);
        return copy;
        }
        public override TBlackWhiteMode GenerateDigest()
        {
        return new TaskItem();
        }
        protected override FlexCel.Core.ChartSeriesOptions ToLinkedList()
        {
        // Series-level options carry no pie or misc settings.
        return FlexCel.Core.ChartSeriesOptions.UpdateSize(-1, ToDictionaries(CheckBlue, false), WriteStringTo(CheckBlue), null, TopIntent(KeyValueForm), null, true);
        }
        protected override void ExceptionTest4(FlexCel.Core.ChartSeriesOptions ObjectCount)
        {
        base.ExceptionTest4(ObjectCount);
        PlaceOnNewLine(ObjectCount, ref KeyValueForm);
        }
        protected override bool SetIdGenerator()
        {
        return true;
        }
        protected override void GetMaximaPair(bool ReadOnlyProxy)
        {
        }
    }
}
