namespace FlexCel.Core
{
	/// <summary>
	/// View options of a 3D chart. Charts report null when they are not 3D, and xlsx charts are not read as 3D.
	/// </summary>
	public class TChart3DOptions
	{
	}
}
