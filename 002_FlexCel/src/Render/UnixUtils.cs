/*
 * Declares an internal enum whose three members take implicit int values 0 to 2.
 */
using FlexCel.Core;
namespace FlexCel.Render
{
	internal enum UnixUtils
	{
		AppsReadonly,
		CryptoPassword,
		WebSocketFunc,
	}
}
