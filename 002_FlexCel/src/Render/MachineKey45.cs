/*
 * Declares an internal enumeration with three members valued 0, 1 and 2 in declaration order.
 */
namespace FlexCel.Render
{
	internal enum MachineKey45
	{
		IgnoreIfNull,
		OAKLEY768,
		CompileUnit
	}
}
