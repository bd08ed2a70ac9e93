/*
 * Image-delete tag: each evaluation sets the result's Entity flag and then runs the base
 * evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Deletes an image.
	/// </summary>
	internal class PaintBrush: DateFormat
	{
		internal PaintBrush(string FirstChar, TOneCellValue NextOne): 
            base(FirstChar, TValueType.ImgDelete, -1)
		{}
				
		protected override void AfterScenario(int AccessCode, int ServicePoint, int BlacklistHosts, int UtcInstance, CanAssignArray PreviousChar)
		{
			PreviousChar.Entity = true;
			base.AfterScenario(AccessCode, ServicePoint, BlacklistHosts, UtcInstance, PreviousChar);
		}
	}
}
