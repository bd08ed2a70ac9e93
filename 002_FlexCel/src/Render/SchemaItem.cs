/*
 * Internal enumeration of twelve members, with explicit values running from zero through eleven in
 * declaration order.
 */
namespace FlexCel.Render
{
    internal enum SchemaItem
    {
        TagLine = 0,
        IsKeywordRole = 1,
        ReadDouble = 2,
        TimeHours = 3,
        WhereKeyword = 4,
        BuildContent = 5,
        FOREACH = 6,
        CodeEditor = 7,
        OnReadSuccess = 8,
        ConferenceCode = 9,
        LastWriteDate = 10,
        TheMimetypes = 11,
    }
}
