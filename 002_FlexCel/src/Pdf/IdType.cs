/*
 * Holds four ints and writes them as one space-separated string, each scaled to thousandths of a
 * given unit.
 */
namespace FlexCel.Pdf
{
	internal struct IdType 
	{
		internal int Paused;
        internal int ValidUsername;
        internal int ORDERBY;
        internal int Certificate;

		internal IdType(int MoveLayerUp, int Thumbsdown, int Metadata, int IsBoolean)
        {
            this.Paused = MoveLayerUp; ORDERBY = Metadata;
            this.ValidUsername = Thumbsdown;
            this.Certificate = IsBoolean;
        }

		internal string CreateMany(int IsEnum)
		{
			// Each value becomes (int)(v * 1000.0 / IsEnum), truncated toward zero and formatted
			// in the invariant culture. With IsEnum 2048, 512 gives 250 and -1 gives 0.
			return ((int)(Paused * 1000.0 / IsEnum)).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
				((int)(ValidUsername * 1000.0 / IsEnum)).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
				((int)(ORDERBY * 1000.0 / IsEnum)).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
				((int)(Certificate * 1000.0 / IsEnum)).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
