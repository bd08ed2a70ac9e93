/*
 * A node with a boolean set at construction, two ConfigOption lookups, a function array kept by
 * reference, and a two-level jagged expression array. That array is built outer array first, then
 * each row, then single entries.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class NativeMD5 : GraphVizNode
	{
        public bool ConnectionId;

		public ConfigOption PRIVATE;
		public ConfigOption CurrentTable;

        private RedFunction[] ImageSep;
        private TheVarExpr[][] DeltaDateTime;

        internal NativeMD5(bool BasePath)
        {
            ConnectionId = BasePath;
        } 

        internal void TestFindOneAs(int VariableInfo)
        {
            DeltaDateTime = new TheVarExpr[VariableInfo][];
        }
        internal void SendToAsync(int VisualElement, int RequiredText)
        {
            DeltaDateTime[VisualElement] = new TheVarExpr[RequiredText];
        }
        internal void GetNextWidth(int IsHealthy, int BlobString, TheVarExpr CanPage)
        {
            // Both the outer array and the row must already exist.
            DeltaDateTime[IsHealthy][BlobString] = CanPage;
        }

        internal void ConvertCast(RedFunction[] ChildNodes)
        {
            ImageSep = ChildNodes;            
        }
    }
}
