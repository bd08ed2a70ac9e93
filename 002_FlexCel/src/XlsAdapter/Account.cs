/*
 * Defines a subtype that adds nothing to Logging and only forwards its three constructor arguments
 * to it.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Account : Logging
    {
        #region Constructors
        internal Account(int Mapped3, byte[] FavoriteTeams, GenericContext ShowMinimized) : base(Mapped3, FavoriteTeams, ShowMinimized) {}

        #endregion

    }

}
