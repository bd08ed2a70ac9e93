/*
 * Working state for SessionTypes reordering: the input text, the current syllable range in
 * DecimalCtorInt and the output builder.
 */
namespace FlexCel.Pdf
{
	internal class ConstSpec
	{
        public string Implementation;
        internal UrlEndpoints DecimalCtorInt;
        internal System.Text.StringBuilder TooBusy;

		public ConstSpec(string Northing, System.Text.StringBuilder Unloaded)
		{
			Implementation = Northing;
			TooBusy = Unloaded;
		}
	}
}
