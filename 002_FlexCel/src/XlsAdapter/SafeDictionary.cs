/*
 * Node of a singly linked chain pairing one DomRegion with the next node.
 */
namespace FlexCel.XlsAdapter
{
    internal class SafeDictionary
    {
        public DomRegion CorThread;
        public SafeDictionary FalseRole;
    }
}
