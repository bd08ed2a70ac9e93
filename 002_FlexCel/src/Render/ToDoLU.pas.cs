/*
 * Pairs an XML element with an integer, both set by the constructor.
 */
namespace FlexCel.Render {
internal class ToDoLU {
internal ToDoLU(AXmlElement UserRef, int isAll)
{
Active=UserRef;
PhoneNumber=isAll;
}

internal AXmlElement Active;
internal int PhoneNumber;
}
}
