/*
 * Pairs a VersionInfo with an integer, both set once by the constructor.
 */
namespace FlexCel.Render
{
	internal class ProcSymIa64
	{
		internal VersionInfo  TestField1;

		internal int PTableFile;

		internal ProcSymIa64(VersionInfo FloatProperty, int Component1)
		{
			TestField1 = FloatProperty;
			PTableFile = Component1;
		}
	}
}
