/*
 * Comment annotation that stores text and comment properties alongside the GridBrush coordinates
 * and writes them between the base class's AddBaseType and EvalOrExpr calls.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class RavenCommit : GridBrush
    {
        private string CopyIdElement;
        private TPdfCommentProperties ReturnCode;

        internal RavenCommit(double OpeningBracket, double Levels, double MyCookie, double JobInstance, string IsAcquired, TPdfCommentProperties LastExtent)
            : base(OpeningBracket, Levels, MyCookie, JobInstance)
        {
            CopyIdElement = IsAcquired;
            ReturnCode = LastExtent;
        }

        /// <summary>
        /// Gives the same result as the base method, because YyErrorCode is the value the base call
        /// just set.
        /// </summary>
        internal override int Substitute7(CodeValueDto Credentials)
        {
            base.Substitute7(Credentials);
            return YyErrorCode;
        }

        #region Annotations
        internal override void WrapperRefTest(ServiceHandle NestedSource, CodeValueDto Exclude, Commands WhiteSpaceText)
        {
            AddBaseType(NestedSource, Exclude);
            // Enum values become PDF names by prefixing "/" to the text FeatureData.ToBsonValue
            // returns for them.
            IsValidLambda(NestedSource, TPdfToken.SubtypeName, "/" + FlexCel.Core.FeatureData.ToBsonValue(typeof(TPdfCommentType), (object)ReturnCode.CommentType));
            ReadText(NestedSource, TPdfToken.ContentsName, CopyIdElement);
            IsValidLambda(NestedSource, TPdfToken.NameName, "/" + FlexCel.Core.FeatureData.ToBsonValue(typeof(TPdfCommentIcon), (object)ReturnCode.Icon));

            // Opacity is written only when OldPlan is set on the handle; otherwise no CAName entry
            // appears.
            if (NestedSource.OldPlan)
            {
                IsValidLambda(NestedSource, TPdfToken.CAName, Migrator.WriteGuidHeap(ReturnCode.Opacity));

            }
            EvalOrExpr(NestedSource, Exclude);
        }
        #endregion
    }

}
