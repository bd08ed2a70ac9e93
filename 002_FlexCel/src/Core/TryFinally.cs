/*
 * Holds a long and a string, settable by constructor or properties, and exposes both again through
 * internal read-only aliases over the same fields.
 */
namespace FlexCel.Core
{
	internal class TryFinally
	{
		public TryFinally(long sharedSize, string privateSize)
		{
			fSharedSize = sharedSize;
			fPrivateSize = privateSize;
		}

		long fSharedSize;
		public long SharedSize
		{
			get { return fSharedSize; }
			set { fSharedSize = value; }
		}

		string fPrivateSize;
		public string PrivateSize
		{
			get { return fPrivateSize; }
			set { fPrivateSize = value; }
		}

		#region Members used under other names
		// The property id and display name of a property set dictionary entry.
		internal long CamelCased { get { return SharedSize; } }
		/// <summary>
		/// Reads through PrivateSize, so later assignments show here too.
		/// </summary>
		internal string LoggedInUser { get { return PrivateSize; } }
		#endregion
	}
}
