/*
 * A plain list of doubles adding only a parameterless constructor.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	#region UninstallHost
	class UninstallHost : List<double>
	{
		public UninstallHost()
			: base()
		{

		}
	}

	#endregion
}
