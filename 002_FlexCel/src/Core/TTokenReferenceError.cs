using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A reference that no longer points anywhere (#REF!), for example because its cells were deleted.
	/// </summary>
	public class TTokenReferenceError: TToken
	{
		#region Variables
		private bool FIsArea;
		private bool FIs3D;
		private bool FIsRelative;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a new TTokenReferenceError.
		/// </summary>
		/// <param name="aIsArea">True if the reference was a range and not a single cell.</param>
		/// <param name="aIs3D">True if the reference had a sheet.</param>
		/// <param name="aIsRelative">True if the reference was relative to the formula cell (as in names).</param>
		public TTokenReferenceError(bool aIsArea, bool aIs3D, bool aIsRelative)
			: base(TTokenType.ReferenceError)
		{
			FIsArea = aIsArea;
			FIs3D = aIs3D;
			FIsRelative = aIsRelative;
		}
		#endregion

		#region Properties
		/// <summary>
		/// True if the reference had a sheet.
		/// </summary>
		public bool Is3D { get { return FIs3D; } set { FIs3D = value; } }

		/// <summary>
		/// True if the reference was a range and not a single cell.
		/// </summary>
		public bool IsArea { get { return FIsArea; } set { FIsArea = value; } }

		/// <summary>
		/// True if the reference was relative to the formula cell (as in names).
		/// </summary>
		public bool IsRelative { get { return FIsRelative; } set { FIsRelative = value; } }
		#endregion
	}
}
