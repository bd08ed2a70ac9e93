using System.Security;

namespace FlexCel.Render
{
		/// <summary>
		/// Declares an enumeration with the single member KeyColumns, equal to 0.
		/// </summary>
		internal enum Resource
		{
		KeyColumns = 0,
		}
}
