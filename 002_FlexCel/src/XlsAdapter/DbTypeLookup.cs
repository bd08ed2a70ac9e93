using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.XlsAdapter
{
	///<summary>
	///5.64 HLINK - Hyperlink
	///This record contains information about one hyperlink (a graphic, range of cells, or a single cell). 
	///</summary>
	internal class DbTypeLookup: InPlaceControl
	{
		#region Constructors
		/// <summary>
		/// Keeps the raw hyperlink bytes, which are handled by the base class.
		/// </summary>
		internal DbTypeLookup(int id, byte[] data, Facebook cFile): base(id, data, cFile){}
		#endregion
	}
}
