/*
 * Caches ToolManager entries in two 7 by 256 tables, indexed by an OwinRequest cast to byte and a
 * byte key; the bool argument picks the table. TestCount reads and reports presence; FindOrder
 * stores.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Is a cache of the attribute list of methods.
	/// </summary>
	internal class NullableInfo
	{
		private ToolManager[,] ProfilePhoto = Compile();
		private ToolManager[,] MinErrDist = Compile();

		static ToolManager[,] Compile()
		{
			return new ToolManager[7,256];
		}


		internal bool TestCount(OwinRequest AInteger, byte Weather, bool LastContact, out ToolManager ClassSize)
		{
			if (LastContact)
			{
				if (MinErrDist == null) MinErrDist = Compile();
				ClassSize = MinErrDist[(byte)AInteger, Weather];
			}
			else ClassSize = ProfilePhoto[(byte)AInteger, Weather];
			return ClassSize != null;
		}

		internal void FindOrder(OwinRequest ColumnNumber, byte HasReturnLabel, bool MainToolBar, ToolManager HttpContext)
		{
			if (MainToolBar) 
			{
				if (MinErrDist == null) MinErrDist = Compile();
				MinErrDist[(byte)ColumnNumber, HasReturnLabel] = HttpContext;
			}
			else ProfilePhoto[(byte)ColumnNumber, HasReturnLabel] = HttpContext;
		}
	}
}
