/*
 * A token with no data beyond its Parethesis token type.
 */
namespace FlexCel.Core
{
	public class TTokenParethesis: TToken
	{
		#region Constructor
		public TTokenParethesis()
			: base(TTokenType.Parethesis)
		{
		}
		#endregion

	}
}
