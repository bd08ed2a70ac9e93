/*
 * Wraps a LeafVFTPath, and AddRole writes "/" + aTag + "/" + aFigureType to it through
 * ImportExpr.AnimateShow.
 */
namespace FlexCel.Pdf 
{
    internal class NoRootModule : IPdfRoleTag
    {
        #region Variables
        LeafVFTPath FCos;
        #endregion


        #region Constructors
        public NoRootModule(LeafVFTPath aCos)
        {
            FCos = aCos;
        }
        #endregion

        #region IPdfRoleTag Members

        public void AddRole(string aTag, string aFigureType)
        {
            ImportExpr.AnimateShow(FCos, "/" + aTag + "/" + aFigureType);
        }

        #endregion
    }
}
