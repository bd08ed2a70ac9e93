/*
 * Holds two integers that are fixed once the constructor sets them.
 */
namespace FlexCel.Render
{
    internal struct Quoted
    {
        internal readonly int MediaElement;
        internal readonly int UrlResolver;

        public Quoted(int OpenIdChannel, int ArchiveEvery)
        {
            MediaElement = OpenIdChannel;
            UrlResolver = ArchiveEvery;
        }

    }
}
