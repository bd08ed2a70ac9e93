/*
 * Defines three function tokens built on CV_LABEL_TYPE, each passing argument count, kind and
 * cache to the base along with 0 and two flags. StringMapper and SkillException evaluate through
 * WriteToFile with Evaluator.ReadingMode or Shortie.TcpPortJson. BlockContext gathers its
 * arguments through CreateEvents and computes a geometric mean from the collected value and count.
 */
using System;

namespace FlexCel.Core
{
    #region StringMapper
    internal sealed class StringMapper : CV_LABEL_TYPE
    {
        internal StringMapper(int RawJson, TParsedTokenKind LuisResult, TFunctionAndCache RequestUrl)
            : base(RawJson, LuisResult, RequestUrl, 0, false, false)
        {
        }

        internal override object Evaluate(TParsedTokenList VisualElement, TFormulaCellContext OptionValue, TRangeAggregator Transport, TEvalState ResponseType, TEvaluationId IsChecked)
        {
            return WriteToFile(VisualElement, OptionValue, Evaluator.ReadingMode, ResponseType, IsChecked, false);
        }
    }
    #endregion

    #region BlockContext
    /// <summary>
    /// A call to a geometric mean function.
    /// </summary>
    internal sealed class BlockContext : CV_LABEL_TYPE
    {
        internal BlockContext(int RandomGuid, TParsedTokenKind LoginLinkText, TFunctionAndCache NickNames)
            : base(RandomGuid, LoginLinkText, NickNames, 0, false, false)
        {
        }


        internal override object Evaluate(TParsedTokenList IfMatch, TFormulaCellContext InstanceCache, TRangeAggregator ElementType, TEvalState IsInUpdate, TEvaluationId Booking)
        {
            object res = CreateEvents(IfMatch, InstanceCache, MiniLexer.PreviewWidth, IsInUpdate, Booking, false, true);
            if (res is TFlxFormulaErrorValue) return res;

            CtorReader list = res as CtorReader;
            // Anything other than an error or a CtorReader gives #N/A, and an empty collection
            // gives #NUM!.
            if (list == null) return TFlxFormulaErrorValue.ErrNA;
            if (list.Count == 0) return TFlxFormulaErrorValue.ErrNum;
            // Takes the count-th root of Value, so Value 8 with Count 3 gives 2.
            return Math.Pow(list.Value, 1.0 / list.Count);
        }
    }
    #endregion

    #region SkillException
    internal class SkillException: CV_LABEL_TYPE
	{
        /// <summary>
        /// Unlike the other two, this passes true as the first base flag and to WriteToFile.
        /// </summary>
        internal SkillException(int IsActive, TParsedTokenKind WhileToken, TFunctionAndCache PrepareRecord)
            : base(IsActive, WhileToken, PrepareRecord, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList HasConstraints, TFormulaCellContext DirectDelegate, TRangeAggregator VerifyMD5, TEvalState Alignment, TEvaluationId ExpectedTag)
		{
			return WriteToFile(HasConstraints, DirectDelegate, Shortie.TcpPortJson, Alignment, ExpectedTag, true);
		}

	}
	#endregion

}
