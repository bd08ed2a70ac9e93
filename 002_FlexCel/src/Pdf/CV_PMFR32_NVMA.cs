/*
 * Groups two internal integers into a plain value type with no behavior.
 */
#pragma warning disable 109

namespace FlexCel.Pdf
{
	struct CV_PMFR32_NVMA
	{
		internal int AssignmentsId;
		internal int AllCommands;
	} ; // CV_PMFR32_NVMA
} // namespace FlexCel.Pdf
