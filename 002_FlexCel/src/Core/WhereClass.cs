using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Returns the current date and time
	/// </summary>
	internal sealed class WhereClass: BinderTarget
	{
		/// <summary>
		/// Takes no arguments and reads the local clock, so the result changes on each evaluation.
		/// </summary>
		internal WhereClass(Hresult IsMetaData, SchemaHelper ReduceFunction)
			: base (0, IsMetaData, ReduceFunction)
		{
		}

		internal override object PrimitiveType(TimerData Responses, Product VisualLength, GetQuery ErrorCode, SettingsModule EndDate, CV_SourceFile ValueString)
		{
			return FlxDateTime.ToOADate(DateTime.Now, VisualLength.Eventbox);
		}

	}
}
