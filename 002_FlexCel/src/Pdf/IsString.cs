/*
 * Shifts the first value of an OpenIdLogin sequence by PackSize, but only when the static DocInfo
 * lookup accepts that value.
 */
namespace FlexCel.Pdf
{
    internal class IsString: LazyLogger
    {
        #region Variables

        public int PackSize;
        #endregion

        #region Public Methods (1)

        public override bool ListFiles(OpenIdLogin IsRemoveOn, WorkerRole KeepTemp, int RequestEmail, PixelOp ReturnLabel, ushort AsDouble)
        {
            if (Verisign.DocInfo(IsRemoveOn.LookupAlias(0)) < 0) return false;
            // The sum is cast to ushort and so wraps: 65535 + 2 gives 1, and a negative PackSize
            // subtracts.
            IsRemoveOn.OnKeyUp(0, (ushort)(IsRemoveOn.LookupAlias(0) + PackSize));
            return true;
        }
        #endregion Public Methods
    }
}
