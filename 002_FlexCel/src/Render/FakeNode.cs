/*
 * Declares a four-member enum valued zero through three by default.
 */
using System.Drawing.Design;

namespace FlexCel.Render
{
	#region Enums
	internal enum FakeNode { ReadRequestId, Scavenger, DevStore, JavaScript };

	#endregion
}
