/*
 * Pairs a string with an integer, and both fields stay writable after construction.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class IsAjaxRequest
	{
		internal string val;
		internal int CommandName;

		internal IsAjaxRequest(string val, int CommandName)
		{
			this.val = val;
			this.CommandName = CommandName;
		}
	}
}
