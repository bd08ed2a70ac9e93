/*
 * A list of ushort that copies the given collection, so it can be sorted without touching the
 * source.
 */
using System.Collections.Generic;
namespace FlexCel.Pdf
{
	internal class LocalSym:List<ushort>
	{ 
		internal LocalSym(ICollection<ushort> Member):base(Member){}
	}
}
