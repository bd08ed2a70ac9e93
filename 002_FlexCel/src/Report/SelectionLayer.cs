using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report
{
internal class SelectionLayer: CSharpParser
{
	internal SelectionLayer(string Surrounding, TOneCellValue CustomKeys): base(Surrounding, TValueType.HPageBreak, -1)
	{
	}
protected override void ForWriter(int Orderer, int FullName, int TextContent, int FormatMessage, AdoOptions Clients)
{
	if (Clients.LastPublished != null) 
	{
	    Clients.LastPublished.TryWithKey(Orderer + 1 + TextContent, true);
	}
	base.ForWriter(Orderer, FullName, TextContent, FormatMessage, Clients);
}
}
}
