/*
 * Two read-only integers set once; JsonOutputMode fills them from a cache id and a type.
 */
using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	internal struct EventFilter
	{
		internal readonly int grains;
		internal readonly int tabletype;

		public EventFilter(int presult, int type){
			grains = presult;
			tabletype= type;
		}
	}
}
