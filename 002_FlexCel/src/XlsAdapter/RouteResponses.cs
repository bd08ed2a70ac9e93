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

		/// <summary>The name (<see cref="m_buildEntityViews"/>), under the name the xlsx writer reads it by.</summary>
		internal string z94c2e64f74ee4fd297c814c5f5ddbb28 => m_buildEntityViews;
	}

	/// <summary>
	/// A plain list of RouteResponses with no extra members.
	/// </summary>
	internal class MethodTreeNode : List<RouteResponses>
	{
		public MethodTreeNode() { }
	}

}
