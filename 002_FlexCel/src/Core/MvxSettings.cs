/*
 * A WrappingReader built from a CustomResolver array and tagged PixelateEffect.ImageProperty.
 * ParseUGate passes a new instance built with a null array, together with the argument, to
 * RouteInputsAre.
 */
namespace FlexCel.Core
{
    #region Using Directives

    #endregion

    #region Class descriptions
    internal class MvxSettings : WrappingReader
    {
        internal MvxSettings(CustomResolver[] DateWithAllDay)
            : base(DateWithAllDay)
        {
            BindingInits = PixelateEffect.ImageProperty;
        }

        public override InvalidFilter3 ParseUGate(MouseHover ChildNodes)
        {
            return RouteInputsAre(new MvxSettings(null), ChildNodes);
        }
    }
    #endregion
}
