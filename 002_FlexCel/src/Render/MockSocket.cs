/*
 * ForceParse implementation whose CreateBuilder ignores its arguments and returns the rectangle
 * given at construction. Its GetObjectData does nothing, leaving both ref rectangles as the caller
 * passed them.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	class MockSocket: ForceParse
	{
		TUIRectangle AssemblyOS;

		public MockSocket(TUIRectangle ADateTime)
		{
			this.AssemblyOS = ADateTime;
		}

        #region ForceParse Members


        public TUIRectangle CreateBuilder(TXlsCellRange IsDocumentType, TUIRectangle PaidDate, TClientAnchor FakeContainer)
        {
            return AssemblyOS;
        }

        public void GetObjectData(int CssResponse, int Boolean1, BsonString SelectedThread, Reflector Plugin, ref TUIRectangle IsDouble, ref TUIRectangle LogToConsole)
        {

        }
        #endregion
    }
}
