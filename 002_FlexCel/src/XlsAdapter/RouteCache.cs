/*
 * A class whose constructor ignores its arguments, plus static helpers: one writes fixed values to
 * an EmptyList, the other returns six.
 */
namespace FlexCel.XlsAdapter
{
    internal class RouteCache: WithSym32
    {

        #region Getters And Setters
        /// <summary>
        /// Both arguments are unused, and the base is built with its parameterless constructor.
        /// </summary>
        internal RouteCache(int FindBy, byte[] UrlReferrer)
        {
        }

        internal static void AddExpression(EmptyList EnumBraceStyle)
        {
            EnumBraceStyle.CopyValues(427, 2);
            EnumBraceStyle.VarWrapsVar(1);
        }

        internal static int AfterScenario()
        {
            return 6;
        }
        #endregion
    }
}
