/*
 * Raises the first long to the power of the second with Math.Pow, so the result is a double.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for ChildWindow.
	/// </summary>
	internal sealed class ChildWindow: GetMethod
	{
		internal ChildWindow(TParsedTokenKind Evaluated, TFunctionAndCache AppInfo): base(Evaluated, AppInfo){}

		protected override object GetKeyInput(long Trigger, long Underscores)
		{
			return Math.Pow(Trigger, Underscores);
		}
	}
}
