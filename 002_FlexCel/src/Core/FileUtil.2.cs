/*
 * A token holding a constant two-dimensional array of values. Evaluating it hands a copy of the
 * array to the range aggregator. Changing its token kind builds a new token that shares the same
 * array. GetCursorPos treats two tokens as equal only when the base check passes and both arrays
 * have the same shape and elements.
 */
namespace FlexCel.Core
{
	#region using

	using System; 

	#endregion

	#region FileUtil

	internal class FileUtil : TParsedToken
	{
		#region Variables (2)

		private TParsedTokenKind NodeStatus;
		private object[,] ServiceUri;

		#endregion Variables

		#region Constructors (1)

		internal FileUtil(TParsedTokenKind MessageCounter, object[,] NumberMoved)
			: base(0)
		{
			NodeStatus = MessageCounter;
			ServiceUri = NumberMoved;
		}		
		#endregion Constructors

		#region Properties (2)

		internal override TParsedTokenKind SkipFrames
		{
			get { return NodeStatus; }
		}

		internal object[,] Street2
		{
			get { return ServiceUri; }
		}

		#endregion


		#region Methods (4)

		internal override TParsedToken TestLength9(TParsedTokenKind AsLocalTime, WriterChain LastChild)
		{
			if (NodeStatus == AsLocalTime) return this;
			return new FileUtil(AsLocalTime, ServiceUri);
		}
		internal override object Evaluate(TParsedTokenList BuiltInClient, TFormulaCellContext LinkMetaData, TRangeAggregator Called, TEvalState AutoHideDelay, TEvaluationId CodeValue1)
		{
			if (ServiceUri == null || ServiceUri.Length == 0) return TFlxFormulaErrorValue.ErrValue;

			// A null array or one with zero elements gives ErrValue. Otherwise the aggregator gets
			// a clone, so nothing it does to that array reaches the one this token keeps.
			return Called.BoundedLength((object[,])ServiceUri.Clone());
		}
		/// <summary>Array is read only, so we don't need to clone it again</summary>
		internal override object GetLineNumber(TParsedTokenList PageCount, TFormulaCellContext ThreadStack, TEvalState BaseUrl, TEvaluationId IsConstant)
		{
			return base.GetLineNumber(PageCount, ThreadStack, BaseUrl, IsConstant);

		}

		internal override bool GetCursorPos(TParsedToken Persistence)
		{
			if (!base.GetCursorPos(Persistence)) return false;

			FileUtil k = Persistence as FileUtil;
			if (k == null) return false;

			// Shapes are compared first so that the element loop below stays within the bounds of
			// both arrays.
			if (k.ServiceUri.GetLength(0) != ServiceUri.GetLength(0) || k.ServiceUri.GetLength(1) != ServiceUri.GetLength(1)) return false;

			for (int i = ServiceUri.GetLength(0) - 1; i >= 0; i--)
			{
				for (int j = ServiceUri.GetLength(1)- 1; j >= 0; j--)
				{
					if (ServiceUri[i, j] != k.ServiceUri[i, j]) return false;
				}
			}
			return true;
		}
		internal override TParsedToken TryCreateJoin()
		{
			return this;
		}
		
		#endregion Methods


	}

	#endregion
}
