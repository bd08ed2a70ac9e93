/*
 * Holds one record, passing its id, raw bytes and owning file straight to InPlaceControl.
 */
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.XlsAdapter
{
	///<summary>
	///5.65 HLinkTooltip - Hyperlink Tooltip
	///</summary>
	internal class HostStartMode: InPlaceControl
	{
		#region Constructors
		internal HostStartMode(int id, byte[] data, Facebook cFile): base(id, data, cFile){}
		#endregion
	}
}
