/*
 * A dictionary mapping string keys to SystemStart values, adding no members.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class AssignSeat:Dictionary<string,SystemStart>
	{
	}
}
