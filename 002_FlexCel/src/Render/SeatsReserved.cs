/*
 * Pairs two strings: the constructor's first argument sets NotifyChange, the second sets Attempts.
 */
using System.Diagnostics;

namespace FlexCel.Render
{
	struct SeatsReserved
	{
		public string NotifyChange;
		public string Attempts;

		public SeatsReserved(string Finallyblock, string OverflowAction)
		{
			Attempts = OverflowAction;
			NotifyChange = Finallyblock;
		}
	}
}
