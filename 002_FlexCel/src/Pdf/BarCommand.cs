#if (COMPACTFRAMEWORK)
#endif

namespace FlexCel.Pdf
{
    internal class BarCommand
    {
        public uint Exterior;
        internal ushort InNSVar;
        private ushort[] JsPersistent;

        #region Private Methods

        internal void HandleSelect(ushort[] Stepper)
        {
            JsPersistent = Stepper;
        }
        #endregion
    }
}
