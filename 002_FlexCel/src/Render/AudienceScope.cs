/*
 * Pairs an int with an array of doubles, storing both as given.
 */
namespace FlexCel.Render
{
	internal struct AudienceScope
	{
		public int Prior;
		public double[] FromDate;

        public AudienceScope(int FixedToken, double[] IsUnix)
        {
            this.Prior = FixedToken;
            this.FromDate = IsUnix;
        }
    }
}
