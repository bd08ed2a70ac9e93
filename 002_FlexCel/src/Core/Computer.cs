/*
 * Subclass of FieldRVATable whose SetFixture override returns its string argument unchanged; its
 * constructor only forwards both parameters to the base class.
 */
namespace FlexCel.Core
{
    internal sealed class Computer : FieldRVATable
    {
        #region Variables
        #endregion

        #region Constructors
        internal Computer(WindowCommands IsPointer, ActivityBase PropertyFunc) : base(IsPointer, PropertyFunc)
        {
        }
        #endregion

        #region Methods

        protected override object SetFixture(string CanTimeout)
        {
            return CanTimeout;
        }

        #endregion


    }
}
