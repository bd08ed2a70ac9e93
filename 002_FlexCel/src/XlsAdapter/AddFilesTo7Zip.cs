/*
 * Thin subclass of MemberProps that adds no behaviour and only forwards its three constructor
 * arguments to the base.
 */
#region Using directives

using System;
using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
	internal class AddFilesTo7Zip : MemberProps
	{
		internal AddFilesTo7Zip(int CustomNamespace, byte[] BitsTp, TContinueRecord DateTimeKind):base(CustomNamespace, BitsTp, DateTimeKind){}
	}
}
