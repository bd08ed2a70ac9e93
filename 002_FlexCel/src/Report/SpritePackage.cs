#if (MONO)
#endif

namespace FlexCel.Report
{
    internal class SpritePackage
    {
        internal StdAdoDelegate NormalMode;
        internal double NonceStore;
        internal int CurrentForm;
        internal bool AnimationTimer;
        internal Core.TAutofitMerged OverrideOnly;
    
        internal SpritePackage()
        {
            NormalMode = StdAdoDelegate.TotalCount;
            NonceStore = 1;
            AnimationTimer = true;
            OverrideOnly = Core.TAutofitMerged.OnLastCell;
        }
    }
}
