/*
 * Immutable pair of an int and a long, both set once by the constructor.
 */
namespace FlexCel.Pdf
	{
	internal struct CompileSass
		{
		public readonly int UseMetadata;

		public readonly long ClsCompliant;

		public CompileSass(int Acknowledged, long Value4)
			{
			UseMetadata = Acknowledged;
			ClsCompliant = Value4;
			}
		}
	}
