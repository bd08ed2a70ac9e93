/*
 * A value type that bundles three ushort fields, which the constructor sets together in parameter
 * order; a default instance has all three at zero.
 */
namespace FlexCel.Pdf
{
    internal struct ChaserCaughtUp
    {
        #region Variables
        public ushort CurrentSize;
        public ushort YyGindex;
        public ushort StateUnfocused;
        #endregion
    
        #region Constructors

        public ChaserCaughtUp(ushort Resource, ushort JobDataMap, ushort StateValue)
        {
            CurrentSize = Resource;
            YyGindex = JobDataMap;
            StateUnfocused = StateValue;
        }
        #endregion

    
    }
}
