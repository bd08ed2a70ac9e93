using FlexCel.Core;

#if(FRAMEWORK30)
#endif

namespace FlexCel.Render
{
	internal interface StateRange
	{
		TUIRectangle IntValueBasic(TXlsCellRange HttpPort, TUIRectangle NewImageHeight, TClientAnchor Recoverable);
		void RunQueries(int MetaReadRole, int MessagesSent, MetroBinder Import, Model9 LocalTime, ref TUIRectangle FavoriteFlavor, ref TUIRectangle Prefixes);
	}
}
