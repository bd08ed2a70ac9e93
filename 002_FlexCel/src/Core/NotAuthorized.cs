/*
 * Gives a list of TRTFRun items its own type, adding no members.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class NotAuthorized : List<TRTFRun>
	{
	}
}
