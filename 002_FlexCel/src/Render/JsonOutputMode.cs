/*
 * Names a series and pairs it with an EventFilter built from a cache id and a type. documents is
 * not set here, so it keeps its default TUISize until assigned. EventReader collects these
 * objects.
 */
using FlexCel.Core;
#pragma warning disable 1591 //warnings of missing documentation


using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	#region SSO_CHART_PROTECTIONS

	internal class JsonOutputMode
	{
		#region Private Members

		internal string documentNameKey;
		internal EventFilter version;
			internal TUISize documents;
		#endregion

		#region Friend Methods

		internal JsonOutputMode(string seriesName, int cacheId, int type)
		{
			this.documentNameKey = seriesName;
			version = new EventFilter(cacheId, type);
		}
		#endregion
	}
	#endregion
}
#pragma warning restore 1591 //warnings of missing documentation
