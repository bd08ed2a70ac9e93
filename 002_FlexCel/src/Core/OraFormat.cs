/*
 * A list of ContentTypes values with only a parameterless constructor.
 */
namespace FlexCel.Core
{
    internal sealed class OraFormat : System.Collections.Generic.List<ContentTypes>
    {
        public OraFormat() : base()
        {

        }
	} 
}
