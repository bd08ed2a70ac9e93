/*
 * OneRowTable subclass with two static helpers: one returns 4, the other calls RestoreAsync(155,
 * 0) on its argument.
 */
using System;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class MultiFn : OneRowTable
    {
		internal static int TestObject()
		{
			return 4;
		}

		internal static void AddBinding(NetworkUser NonSerialized)
		{
			NonSerialized.RestoreAsync(155, 0);
		}
	}
}
