/*
 * Holds three long fields in a value type; a default instance sets all three to 0.
 */
namespace FlexCel.Core
{
    internal struct PersonModel
    {
        public long LogToConsole;
        public long PutRequest;
        public long QueryFlags;
    }
}
