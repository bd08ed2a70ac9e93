/*
 * Maps names to AdapterBase instances in a dictionary whose keys compare ordinally and ignore
 * case. "Orders" and "ORDERS" therefore address the same entry, and adding both throws as a
 * duplicate key.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Public Enums
	#endregion Public Enums

	#region Public Delegates
	#endregion Public Delegates

	#region Public Exceptions
	#endregion Public Exceptions

	#region Public Structs
	#endregion Public Structs

	#region Public Interfaces
	#endregion Public Interfaces

	#region Public Attributes
	#endregion Public Attributes

	#region Public Classes

	#endregion Public Classes

	#region Friend Enums
	#endregion Friend Enums

	#region Friend Delegates
	#endregion Friend Delegates

	#region Friend Exceptions
	#endregion Friend Exceptions

	#region Friend Structs
	#endregion Friend Structs

	#region Friend Interfaces
	#endregion Friend Interfaces

	#region Friend Attributes
	#endregion Friend Attributes

	#region Friend Classes

	internal sealed class FakeUser: Dictionary<string, AdapterBase>
	{
		/// <summary>
		/// The comparer is fixed here, so every instance gets case-insensitive lookup without
		/// callers passing one.
		/// </summary>
		public FakeUser() : base(StringComparer.OrdinalIgnoreCase){}
	}

	#endregion Friend Classes
}
