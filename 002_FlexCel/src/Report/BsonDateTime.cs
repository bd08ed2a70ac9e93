/*
 * Produces a fixed value: each evaluation writes the object stored at construction into the result
 * holder's value field and sets the holder's value type from ElementMap.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Insert a constant.
	/// </summary>
	internal class BsonDateTime: DateFormat
	{
		internal object Consecutive;

		internal BsonDateTime(TOneCellValue NextOne, object Value): 
            base("Constant", TValueType.Const, -1)
		{
			Consecutive = Value;		
		}

		protected override void AfterScenario(int RewriteHtml, int IsLiteral, int CanTransform, int PropertyList, CanAssignArray BottomFrames)
		{
			BottomFrames.DeftypeSym = Consecutive;
			BottomFrames.TextTop = ElementMap;
		}
	}
}
