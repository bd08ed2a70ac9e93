using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The shapes of a sheet read from an xlsx file, by the id the file gives them. The xlsx loader
	/// fills it while it reads the sheet's drawing; once every shape is in, the connector rules
	/// (AlphaFixture.SetText, through TypeTreeNode.InOrder) look up the shapes a connector joins in it.
	/// </summary>
	internal class TXlsxShapesById : Dictionary<int, TContainerRecord>
	{
	}
}
