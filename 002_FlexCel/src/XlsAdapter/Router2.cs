/*
 * Abstract factory for InstanceProxy objects. StackFrameNode, used through its shared SchemeField
 * instance, builds a TXlsxReader from the reader and workbook.
 */
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.XlsAdapter	
{
	#region Genric Interfaces
	internal abstract class Router2
	{
		internal abstract InstanceProxy Close3(TOpenXmlReader userData, FlexCel.Core.ExcelFile aw_customData);
	}
	#endregion

	#region Thing Table
	internal class StackFrameNode : Router2
	{
		internal static readonly Router2 SchemeField = new StackFrameNode();

		internal override InstanceProxy Close3(TOpenXmlReader userData, FlexCel.Core.ExcelFile aw_customData)
		{
			// The last two constructor arguments are always null here.
			return new TXlsxReader(userData, aw_customData, null, null);
		}
	}

	#endregion
}
