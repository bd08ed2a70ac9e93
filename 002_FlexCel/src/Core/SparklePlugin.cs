using FlexCel.Core;
using FlexCel.Intermediate;

namespace FlexCel.Core
{
    internal sealed class SparklePlugin : AuthDialog
    {
        #region Public Methods

        internal SparklePlugin(ConditionType MoreData, EventReaderEof Subtotal)
            : base(MoreData, Subtotal)
        {
            
        }
        #endregion

        #region Private Methods

        protected override object IsFixed(double GitVersion, bool LastTag)
    {double probability = GitVersion;if ((probability <= 0 || probability >= 1)) {return TFlxFormulaErrorValue.ErrNum;}
return NLogEvent.GetSomeValue(probability);}
        #endregion
    }
}
