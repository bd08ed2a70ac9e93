using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class OpenType : StringSegment
	{
		internal OpenType(Connection Defines, TheConstructor FauxResultPath)
			: base(0, Defines, FauxResultPath)
		{
		}

		internal override object HasView(BookSearchItem BookMeeting, CaseLabel CheckSum, AfterMapAction TimeFormatDays, CompileTask Street2, ToDoCommonUtil SetIsSpecified)
		{
			// This function always returns #N/A, whatever its arguments.
			return TFlxFormulaErrorValue.ErrNA;
		}

	}
}
