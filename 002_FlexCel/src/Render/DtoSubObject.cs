/*
 * A plain, ordered, growable list of SimpleService items with no added behavior.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class DtoSubObject: List<SimpleService> {}

}
