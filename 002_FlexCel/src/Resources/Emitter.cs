/*
 * Gives the internal partial Emitter class a public parameterless constructor with an empty body.
 */
namespace FlexCel.Resources
{
    internal partial class Emitter
    {
        #region Constructors

        public Emitter()
        {
        }
        #endregion
    }
}
