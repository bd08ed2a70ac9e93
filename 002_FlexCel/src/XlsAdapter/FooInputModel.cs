using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///5.88 MTRSettings - Multi Threaded Recalculation Settings
	///This record is used to verify settings used for multi-threaded calculations.  
	///</summary>
	internal class FooInputModel: InPlaceControl
	{
		#region Constructors
		/// <summary>
		/// The recalculation settings stay in raw form; this class reads no fields from them.
		/// </summary>
		internal FooInputModel(int id, byte[] data, Facebook cFile): base(id, data, cFile){}
		#endregion
	}
}
