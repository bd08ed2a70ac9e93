/*
 * Exposes one shared marker instance; the private constructor blocks construction from outside the
 * class.
 */
namespace FlexCel.Core
{
	internal class ChildPrivate
	{
        private ChildPrivate()
        {
        }

		public override string ToString()
		{
			return "";
		}

		internal static readonly ChildPrivate AtomServiceDoc = new ChildPrivate();

	}
}
