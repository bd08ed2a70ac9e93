/*
 * Interface mapping a string argument to a SubDictionary through one method.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
	internal interface ComLogManager
	{
		SubDictionary ToSlaveOk(string ShowTabs);
	}
}
