/*
 * Declares two small code enums: NewsSkill with two members and OrderResponses with three.
 */
namespace FlexCel.XlsAdapter
{
    internal enum NewsSkill
    {
        IsIncrement = 0x0,
        ItemIdReprompt = 0x1
    }

    internal enum OrderResponses
    {
        NextFireTime = 0x0,
        InvalidRange = 0x1,
        IsConvertable = 0x2
    }
}
