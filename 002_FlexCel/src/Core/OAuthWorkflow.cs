/*
 * A list of SocketArgsPool items that adds nothing beyond an empty constructor.
 */
namespace FlexCel.Core
{
	#region using

	using System.Collections.Generic;

	#endregion

	#region OAuthWorkflow

	internal sealed class OAuthWorkflow: List<SocketArgsPool>
	{
        #region Constructors (1)

		public OAuthWorkflow(): base()
		{
		}

        #endregion

	}

	#endregion
}
