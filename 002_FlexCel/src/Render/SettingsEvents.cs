/*
 * A plain list of TableOperation entries with no members of its own.
 */
#region Usings

using System.Collections.Generic;

#endregion
namespace FlexCel.Render
{
    #region SETTINGSEVENTS
    internal class SettingsEvents: List<TableOperation>{
	}
	#endregion
}
