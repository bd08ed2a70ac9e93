/*
 * A GeoNearStats list of TheBuildMethod entries with only a parameterless constructor.
 */
using FlexCel.Core;
using FlexCel.Render;



namespace FlexCel.XlsAdapter
{
	internal class OAuthWindow: GeoNearStats<TheBuildMethod>
	{
		public OAuthWindow() : base()
		{
		}
		
	}
}
