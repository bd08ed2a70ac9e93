/*
 * Base for annotations that write their own dictionary and an appearance stream. A caller first
 * calls Substitute7 to reserve the number kept in YyErrorCode, then WrapperRefTest, whose subclass
 * code runs AddBaseType, adds its own entries and finishes with EvalOrExpr. AddBaseType reserves a
 * second number in DecimalInteger through AsPostAsync, and PathCulture later writes the stream
 * under it, so the calls must come in that order. The four constructor values feed both rectangles
 * that get written.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    #region GridBrush

    internal abstract class GridBrush : Input1Checker
    {
        /// <summary>
        /// Set by Substitute7 and read by AddBaseType, so Substitute7 must run first.
        /// </summary>
        internal int YyErrorCode;
        internal int DecimalInteger;
        /// <summary>
        /// All four values form the RectName rectangle; the last two are reused with a zero origin
        /// for BBoxName.
        /// </summary>
        internal double RgbTable;
        internal double TabPage2;
        internal double ConstantType;
        internal double AttributeUsage;

        /// <summary>
        /// Adds the content to the dictionary of an appearance stream of an annotation.
        /// </summary>
        internal abstract void WrapperRefTest(ServiceHandle CanSeek, CodeValueDto Extent, Commands InputStream);

        protected GridBrush(double MenuCategory, double OnceProperties, double LevelOrdinal, double QueryString)
        {
            RgbTable = MenuCategory;
            TabPage2 = OnceProperties;
            ConstantType = LevelOrdinal;
            AttributeUsage = QueryString;
        }

        internal virtual int Substitute7(CodeValueDto IsCool)
        {
            YyErrorCode = IsCool.DefineConstant();
            return YyErrorCode;
        }


        /// <summary>
        /// Adds the appearance stream to an annotation.
        /// </summary>
        protected void AddBaseType(ServiceHandle CastTypeToken, CodeValueDto Orderer)
        {
            SubSource.SumOfQueries(Orderer, CastTypeToken, YyErrorCode);
            TryGetMember(CastTypeToken);
            InsertBefore(CastTypeToken, TPdfToken.TypeName, TPdfToken.AnnotName);
            IsValidLambda(CastTypeToken, TPdfToken.RectName, Migrator.TestEqual(new FlexCel.Core.TUIRectangle(RgbTable, TabPage2, ConstantType, AttributeUsage), true));
            System.DateTime ModifiedDate = AstBuilder.GetTheType();
            IsValidLambda(CastTypeToken, TPdfToken.MName, AstBuilder.SendPackage(ModifiedDate));
            FromDocument(CastTypeToken, TPdfToken.FName, 4);
            InsertBefore(CastTypeToken, TPdfToken.BorderName, TPdfToken.Border0);
            AsPostAsync(CastTypeToken, Orderer);
        }

        private void AsPostAsync(ServiceHandle Buffers, CodeValueDto Comparison)
        {
            // The number reserved here is referenced by the NName entry and reused by PathCulture
            // when the stream itself is written.
            DecimalInteger = Comparison.DefineConstant();
            BrowserContext.ReplaceWith(Buffers, TPdfTokens.GetString(TPdfToken.APName));
            TryGetMember(Buffers);
            IsValidLambda(Buffers, TPdfToken.NName, SubSource.LogsForBottle(DecimalInteger));
            HasRules(Buffers);
        }

        protected void EvalOrExpr(ServiceHandle Int64Value, CodeValueDto Managed)
        {
            // Matches the TryGetMember left open by AddBaseType, so the subclass entries written
            // between the two calls belong to that group.
            HasRules(Int64Value);
            SubSource.TestReplace(Int64Value);
            PathCulture(Int64Value, Managed);
        }

        private void PathCulture(ServiceHandle SemicolonToken, CodeValueDto IsAnonymous)
        {
            SubSource.SumOfQueries(IsAnonymous, SemicolonToken, DecimalInteger);
            TryGetMember(SemicolonToken);
            FromDocument(SemicolonToken, TPdfToken.LengthName, 0);
            InsertBefore(SemicolonToken, TPdfToken.TypeName, TPdfToken.XObjectName);
            InsertBefore(SemicolonToken, TPdfToken.SubtypeName, TPdfToken.FormName);
            // Uses the same third and fourth values as the RectName rectangle, but anchored at
            // 0,0.
            IsValidLambda(SemicolonToken, TPdfToken.BBoxName, Migrator.TestEditAlpha(new FlexCel.Core.TUIRectangle(0, 0, ConstantType, AttributeUsage), true));
            HasRules(SemicolonToken);
            StreamResponse.CreateOneTime(SemicolonToken);
            StreamResponse.LoadVimRc1(SemicolonToken);
            SubSource.TestReplace(SemicolonToken);
        }

    }
    #endregion 
}
