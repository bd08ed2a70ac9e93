/*
 * Declares an internal enum whose four members take implicit int values 0 to 3.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;
namespace FlexCel.Render
{
	internal enum OpenIdLogin
	{
		WrappedObject,ActionEntries,IsUnhandled,Keyvals
	}
}
