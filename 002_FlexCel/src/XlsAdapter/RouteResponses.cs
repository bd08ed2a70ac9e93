using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds only a name, stored as given.
	/// </summary>
	internal class RouteResponses
	{
		public string m_buildEntityViews;
		public RouteResponses(string aName)
		{
			m_buildEntityViews = aName;
		}
	}

	/// <summary>
	/// A plain list of RouteResponses with no extra members.
	/// </summary>
	internal class MethodTreeNode : List<RouteResponses>
	{
		public MethodTreeNode() { }
	}

}
