/*
 * Declares an internal enumeration of four values, numbered zero through three.
 */
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization.Formatters.Binary;

namespace FlexCel.Pdf
{
	internal enum SaveAssembly
	{
		LineBegin,
SWITCH,
ThisBinding,
PendingSend,
	}
}
