/*
 * Maps a ushort through a table that starts at Presenter: a value v yields SignOutCalled[v -
 * Presenter].
 */
namespace FlexCel.Pdf
{
    internal class KnownLayer : DateTimeParser
    {
        #region Variables
        internal ushort Presenter;
        internal ushort[] SignOutCalled;
        #endregion
    
        #region Public Methods
        internal void SetProperty(int Participants)
        {
            SignOutCalled = new ushort[Participants];

        }

        internal void TestCNoId(int LastRecord, ushort UnixEpoch)
        {
            SignOutCalled[LastRecord] = UnixEpoch;
        }

        #endregion

        #region Abstract Methods
        internal override ushort OnConnection(ushort Permissions)
        {
            // Values below Presenter or past the end of the table map to 0. For example, with
            // Presenter 10 and 5 entries, 12 maps to entry 2, while 15 and 9 both map to 0.
            if (Permissions < Presenter || Permissions - Presenter >= SignOutCalled.Length) return 0;
            return SignOutCalled[Permissions - Presenter];
        }
        #endregion
    }
}
