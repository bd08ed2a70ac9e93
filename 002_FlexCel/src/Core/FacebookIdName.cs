/*
 * A WrappingReader built from a CustomResolver array and tagged PixelateEffect.Breakpoints.
 * ParseUGate passes a new instance built with a null array, together with the argument, to
 * RouteInputsAre.
 */
namespace FlexCel.Core
{
    #region Using Directives


    #endregion

    #region FacebookIdName
    internal class FacebookIdName : WrappingReader
    {
        internal FacebookIdName(CustomResolver[] Provenance) :
            base(Provenance)
        {
            BindingInits = PixelateEffect.Breakpoints;
        }

        public override InvalidFilter3 ParseUGate(MouseHover ReadMode)
        {
            return RouteInputsAre(new FacebookIdName(null), ReadMode);
        }

    }
    #endregion
}
