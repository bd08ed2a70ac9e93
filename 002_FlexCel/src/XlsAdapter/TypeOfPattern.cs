/*
 * Record type whose PointerAddress returns DoResolveBase called with 4.
 */
namespace FlexCel.XlsAdapter
{
	internal class TypeOfPattern: OptionsBase
	{
		internal TypeOfPattern(int MaxLevel, byte[] FullSystemPath): base(MaxLevel, FullSystemPath)
		{
		}

		internal int PointerAddress
		{
			get {return DoResolveBase(4);}
		}
	}
}
