/*
 * Wraps a DataView together with a current row view and a cached key array. ExitAppDomain tells
 * whether a given key array matches the cached one element by element, and Dispose releases the
 * view.
 */
using System;
using System.Data;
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

	internal class AdapterBase: IDisposable
	{
		internal DataView UseProperties;

		internal DataRowView AssignRole;

		internal object[] IMUsed;

		internal AdapterBase(DataView ShouldBeMapped)
		{
			UseProperties = ShouldBeMapped;
		}

		/// <summary>
		/// Returns false when nothing is cached, when the argument is null or when the lengths
		/// differ. Otherwise it compares pair by pair: two nulls match, and a non-null entry uses
		/// its own Equals. For example, {1, null} matches {1, null} but not {1, 2}.
		/// </summary>
		internal bool ExitAppDomain(object[] DefaultToken)
		{
			if (IMUsed == null) return false;
			if (DefaultToken == null || IMUsed.Length != DefaultToken.Length) return false;

			for (int i = 0; i < IMUsed.Length; i++)
			{
				if (IMUsed[i] == null)
				{
					if (DefaultToken[i] != null) return false;
				}
				else if (! IMUsed[i].Equals(DefaultToken[i])) return false;
			}
			return true;
		}


		public void Dispose()
		{
			if (UseProperties != null) 
				UseProperties.Dispose();
			// Clearing the field after disposal makes a second Dispose call do nothing.
			UseProperties = null;
			GC.SuppressFinalize(this);
		}

	}


	#endregion Friend Classes
}
