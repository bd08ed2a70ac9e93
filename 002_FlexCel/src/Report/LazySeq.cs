/*
 * An Evaluate-type report value wrapping one Sprite expression. Every output call evaluates that
 * expression at the current position and writes its result and PixAutoHide into the target,
 * without calling the base output.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class LazySeq: CustomLanguage
	{
		#region Constructors
		internal LazySeq(string HasProtections, TOneCellValue BoardNameCaller, Sprite OnRemove): base(HasProtections, TValueType.Evaluate)
		{
			Increment = OnRemove;
		}

		#endregion
		
		protected override void OutputToJson(int eventDelete, int ErrorMessageId, int RescueErrorMessageId, int TabAttachmentId, IsExpression ErrorMessage)
		{
			ErrorMessage.BlobIndex = Increment.GetTableOk(eventDelete, ErrorMessageId, RescueErrorMessageId, TabAttachmentId, ErrorMessage.MinLine, ErrorMessage.ProjectionId);
			ErrorMessage.DomainLength = PixAutoHide;
		}
		
		private Sprite Increment;
	}


}
