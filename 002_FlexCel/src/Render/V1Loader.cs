#pragma warning disable 109

namespace FlexCel.Render
{
	/// <summary>
	/// RoleId is the only member and equals 0, so every default value of this type is RoleId.
	/// </summary>
	enum V1Loader
	{
		RoleId = 0x00000000,
	} ; // V1Loader
} // namespace FlexCel.Render
