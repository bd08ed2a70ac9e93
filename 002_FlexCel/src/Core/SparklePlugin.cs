/*
 * Accepts only a probability strictly between 0 and 1, returning ErrNum otherwise, and passes it
 * to Article.GetSomeValue.
 */
using FlexCel.Core;
using FlexCel.Intermediate;

namespace FlexCel.Core
{
    internal sealed class SparklePlugin : AuthDialog
    {
        #region Public Methods

        internal SparklePlugin(TParsedTokenKind MoreData, TFunctionAndCache Subtotal)
            : base(MoreData, Subtotal)
        {
            
        }
        #endregion

        #region Private Methods

        protected override object IsFixed(double GitVersion, bool LastTag)
    {double probability = GitVersion;if ((probability <= 0 || probability >= 1)) {return TFlxFormulaErrorValue.ErrNum;}
return Article.GetSomeValue(probability);}
        #endregion
    }
}
