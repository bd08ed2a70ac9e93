/*
 * Bundles two colors, a hatch style, a dash style, a number, a NewLineNode and a number array into
 * one object, which is filled once by the constructor.
 */
namespace FlexCel.Pdf
{
internal class WriteConcern
		{
			internal FlexCel.Core.TUIColor SafeBStrArray;
			internal NewLineNode NoContent204;
			internal FlexCel.Core.TUIHatchStyle TheCall;
			internal FlexCel.Core.TUIColor DefaultStatus;
			internal double RawMap;
			internal FlexCel.Core.TUIDashStyle ContainerJobs;
            internal double[] ObjectList;
			
			internal WriteConcern(FlexCel.Core.TUIColor TimeExecution, NewLineNode PostField, FlexCel.Core.TUIHatchStyle LongPrimitiveN, FlexCel.Core.TUIColor DependencyType, double FriendlyDate, FlexCel.Core.TUIDashStyle MotionUtil, double[] ClientState)
			{
				SafeBStrArray = TimeExecution;
				TheCall = LongPrimitiveN;
				DefaultStatus = DependencyType;
				RawMap = FriendlyDate;
				NoContent204 = PostField;
				ContainerJobs = MotionUtil;
                // Cloning gives this object its own array, so later edits to the caller's array do
                // not show here; a null array throws.
                ObjectList = (double[])ClientState.Clone();
			}
		}


}
