#if (FRAMEWORK30 || COMPACTFRAMEWORK || SILVERLIGHT || XAMARINIOS1|| XAMARINMAC0 || MONOANDROID1) && !METROSILVERLIGHT
using FlexCel.Render;
#else
#endif
using FlexCel.Core;
using FlexCel.XlsAdapter.Native;

namespace FlexCel.XlsAdapter
{
	internal class NancyOwinHost: UnaryPixelOp
	{ 
		#region Constructors
		internal NancyOwinHost(int pFormatCommandPointer, 
			byte[] pCommandData, PendingEvent pStore): 
			base(pFormatCommandPointer, pCommandData, pStore)
		{
		}
		#endregion

		#region Methods
		
		internal void CompareLambda(TXlsCellRange pDest, int pColumnSource, int pFirstRow, OperatorCast pData)
		{
		}

		internal void GetSymbols(TXlsCellRange pDest, int pColumn, int pRow, OperatorCast pData)
		{
		}

		#endregion
	}
}
