/*
 * Writes the Perms dictionary with a DocMDP entry under an id that is reserved once and reused, so
 * FetchDBRefAs can hand the id out before Separator1 writes the object. A negative permissions
 * value means no Perms: FetchDBRefAs returns -1 and nothing is written.
 */
namespace FlexCel.Pdf
{
    internal class ParameterUtils : NamingStyle
    {
        #region Fields
        private int PermsId = -1;
        #endregion

        #region Internal Methods
        internal void Separator1(AbstractParser pw, LayerActions objStm, int permissions)
        {
            int form = FetchDBRefAs(pw, objStm, permissions);
            if (form < 0) return;

            if (permissions < 0) return;

            Refund.EndBreakLease(objStm, pw, PermsId);
            NamingStyle.GetPort(pw);
            NamingStyle.WriteName(pw, TPdfToken.DocMDPName, Refund.Selector(permissions));
            NamingStyle.AddParameter(pw);
            Refund.SpeedTest(pw);
        }

        internal int FetchDBRefAs(AbstractParser pw, LayerActions objStm, int permissions)
        {
            if (permissions < 0) return -1;

            // Only the first call reserves an id; later calls return the same one.
            if (PermsId < 0)
            {
                PermsId = objStm.JValueEquals();
            }
            return PermsId;
        }


        #endregion
    }
}
