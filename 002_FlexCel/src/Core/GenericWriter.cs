/*
 * Declares seven internal named constants, numbered consecutively from zero to six.
 */
namespace FlexCel.Core
{
	internal enum GenericWriter
	{
		SbWhere = 0,
		TestField1 = 1,
		Female = 2,
		TraceSwitch = 3,
		LocalCaptures = 4,
		Canvas = 5,
		HashCode = 6,
	}
}
