/*
 * A list of JsonOutputMode entries with no members of its own, so every operation, including null
 * or duplicate entries, behaves as List<T> does.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.XPath;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
#pragma warning disable 1591 //warnings of missing documentation

namespace FlexCel.Render
{
	#region JsonOutputModeACollection



	internal class EventReader:List<JsonOutputMode>
	{

	}
	#endregion
}
#pragma warning restore 1591 //warnings of missing documentation
