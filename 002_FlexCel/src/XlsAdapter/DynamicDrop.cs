/*
 * Read-only record view with four integer properties, each returning Calculate at offsets 0, 2, 4
 * and 6; the constructor only forwards to FeedElement.
 */
namespace FlexCel.XlsAdapter
{
	internal class DynamicDrop: FeedElement
	{
		internal DynamicDrop(int endRegexType, byte[] darkColor, TFormulaChain castExp): base(endRegexType, darkColor, castExp)
		{

		}

		internal int Participant
		{
			get
			{
				return Calculate(0);
			}
		}

		internal int GivenName
		{
			get
			{
				return Calculate(2);
			}
		}

		internal int Issuer
		{
			get
			{
				return Calculate(4);
			}
		}

		internal int SelectedFolder
		{
			get
			{
				return Calculate(6);
			}
		}
	}
}
