/*
 * Holds an element tag name; Clone returns a new instance with the same name.
 */
namespace FlexCel.XlsAdapter
{
    internal class Weather
    {
        internal readonly string TagName;

        public Weather(string tagName)
        {
            TagName = tagName;
        }

        public Weather Clone()
        {
            return new Weather(TagName);
        }
    }
}
