/*
 * Holds a struct pairing two TFlxBorderStyle values, plus a single-member TaskCollection enum.
 */
using System.Drawing.Design;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region Structs
	internal struct GreenFoo
	{
		public TFlxBorderStyle ExtraMetadata;
		public TFlxBorderStyle PrivateCache;
	};
	#endregion

    #region Enums
    internal enum TaskCollection { TAKING }

	#endregion
}
