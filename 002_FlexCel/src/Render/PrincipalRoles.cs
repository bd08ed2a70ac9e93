/*
 * Declares a three-member enum; the static imports let members of it and TaskCollection go
 * unqualified.
 */
using static FlexCel.Render.TaskCollection;
using static FlexCel.Render.PrincipalRoles;

namespace FlexCel.Render
{
	#region Enums
	internal enum PrincipalRoles { MaxFileAge, CurrentSection, MouseDown };

	#endregion
}
