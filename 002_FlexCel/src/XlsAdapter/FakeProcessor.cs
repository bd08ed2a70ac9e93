/*
 * Adds nothing to ButtonMixin but a constructor that passes its three arguments through; several
 * record adapters here derive from it.
 */
using FlexCel.Core;
using FlexCel.Axis;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class FakeProcessor : FlexCel.Core.ButtonMixin
	{
        #region Constructors
        internal FakeProcessor(int TimeoutDefault, byte[] InvalidEmail, DebuggerObject SwitchSections) : 
            base(TimeoutDefault, InvalidEmail, SwitchSections)
		{
		}
		#endregion
	}
}
