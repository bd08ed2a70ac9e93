using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A token that can't be expressed with the other token kinds. It is dropped when the list is turned back into a formula.
	/// </summary>
	public class TTokenUnsupported: TToken
	{
		#region Constructor
		/// <summary>
		/// Creates a new TTokenUnsupported.
		/// </summary>
		public TTokenUnsupported()
			: base(TTokenType.Unsupported)
		{
		}
		#endregion
	}
}
