using FlexCel.Core;

namespace FlexCel.Render
{
	///<summary>
	///Base class that all MetafileContext can extend from.
	///It handles shared calculations that don't require a platform specific public interface.
	///</summary>
	internal static class BaseContext
	{

		/// <summary>
		/// Empty body: neither the byte array nor the graphics target is read, so calling this
		/// draws nothing.
		/// </summary>
		public static void GetFragment(byte[] RecoveryResult, FlexCel.Core.IFlxGraphics IsBuiltIn)
		{
		}
	}
}
