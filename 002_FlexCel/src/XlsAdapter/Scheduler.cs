/*
 * Maps integer ids to ServiceRemoved entries for ManualQueue.GetCompileUnit.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Scheduler: Dictionary<int, ServiceRemoved>
	{
		public Scheduler(): base(){}
	}
}
