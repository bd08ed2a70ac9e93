/*
 * Two-pass statistic over numeric arguments, shaped like a variance. In the first pass ConvertCase
 * counts the numbers and sums them. The mean is then stored and the flag switched, and a second
 * pass over the same arguments adds squared deviations from that mean. The result is that sum
 * divided by the count minus PocoChild.
 */
using FlexCel.Core;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
	/// <summary>
	/// This class is not part of the public API. It can change or be removed without notice.
	/// </summary>
	internal class TextLocation: HoistedThis
	{
        private readonly int PocoChild; //0= disc, 1 = experimental, 2 = official

        protected TextLocation(TParsedTokenKind Successor, TFunctionAndCache RootDirectory, int Closes)
            : base(Successor, RootDirectory)
        {
            PocoChild = Closes;
        }

        protected override object ConvertCase(object QBitCount, OrderDtoInt RBracketToken)
        {
            // An error value stops the pass and is returned; non-numeric values are ignored.
            if (QBitCount is TFlxFormulaErrorValue) return QBitCount;
            SettingMatcher cnc = (RBracketToken as SettingMatcher);
            if (QBitCount is double)
            {
                // UnaryPlus is true only in the first pass; in the second, each number adds its
                // squared distance from the mean held in RemotePath.
                if (cnc.UnaryPlus)
                {
                    cnc.IsIndented++;
                    cnc.AwaitingStx += (double)QBitCount;
                }
                else
                {
                    double val = (double)QBitCount - cnc.RemotePath;
                    cnc.IsHighlighting += val * val;

                }
            }
            return null;
        }

        internal override object Evaluate(TParsedTokenList AliasToken, TFormulaCellContext Normal, TRangeAggregator CoreOutput, TEvalState MaxLines, TEvaluationId Annotations)
		{
            SettingMatcher m = new SettingMatcher();

            int Depth = AliasToken.AssignTest();

            object ret = TestListOfT(AliasToken, m, Normal, MaxLines, Annotations);
            if (ret != null) return ret;

            // For values 2 and 4 with PocoChild 1: count 2, mean 3, squares 1 + 1 = 2, result 2 /
            // 1 = 2. A count not above PocoChild gives #DIV/0!.
            if (m.IsIndented - PocoChild <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            m.RemotePath = m.AwaitingStx / m.IsIndented;
            m.IsHighlighting = 0;
            m.UnaryPlus = false;

            // Depth, taken before the first pass, is handed back to the list so the second pass
            // runs over the same arguments.
            AliasToken.FillProperties(Depth);
            ret = TestListOfT(AliasToken, m, Normal, MaxLines, Annotations);
            if (ret != null) return ret;

            return m.IsHighlighting / (m.IsIndented - PocoChild);
        }
    }
}
