using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class UriSerializer:List<CustomPolicy>
    {
        public UriSerializer(): base()
        {
		}
	}	
}
