namespace FlexCel.Core
{
	/// <summary>
	/// Chosen implementation used to bind the dataSource to a DcTable.
	/// </summary>
	internal struct BindingProxy
	{
		/// <summary>
		/// True is the table can only get the original datasource column alias name. is False, changing the column name will work.
		/// </summary>
		internal bool TargetAlias;

		/// <summary>
		/// Reflection interface succeeded.
		/// </summary>
		internal readonly int Succeeded;

		/// <summary>
		/// True if we had to use the ampersand interface to get the object.
		/// </summary>
		internal readonly bool Ampersand;

		/// <summary>
		/// Instances are immutable apart from TargetAlias. The helpers below return changed copies
		/// rather than editing in place.
		/// </summary>
		internal BindingProxy(bool targetAlias, int succeeded, bool ampersand)
		{
			TargetAlias = targetAlias;
			Succeeded = succeeded;
			Ampersand = ampersand;
		}

		internal BindingProxy RotateImage(bool ampersand)
		{
			return new BindingProxy(TargetAlias, Succeeded, ampersand);
		}

		/// <summary>
		/// Returns a copy with Succeeded raised by one and the other fields kept the same.
		/// </summary>
		internal BindingProxy AcceptSession()
		{
			return new BindingProxy(TargetAlias, Succeeded + 1, Ampersand);
		}
	}
}
