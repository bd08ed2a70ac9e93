/*
 * Keeps an element from the Open XML reader along with four constructor values grouped in one
 * SourceWithList and a fifth string, and returns them through two overrides of TKeptXmlElement.
 */
namespace FlexCel.XlsAdapter;

internal class BsonMaxKey : TKeptXmlElement
{
    private readonly SourceWithList wrapper;

    private readonly string recipients;

    internal BsonMaxKey(TOpenXmlReader data, string displayMember, string jobTitle, string tableColumnNames,
        TXlsxAttribute[] lines, string fieldColumns)
        : base(data)
    {
        wrapper.GetByOID = displayMember;
        wrapper.BuildContent = jobTitle;
        wrapper.DeclSecurity = tableColumnNames;
        wrapper.FOREACH = lines;

        // fieldColumns is kept apart from the grouped values and comes back only through
        // GetRecipients.
        recipients = fieldColumns;
    }

    internal override SourceWithList TestInnerEnum()
    {
        return wrapper;
    }

    internal override string GetRecipients()
    {
        return recipients;
    }
}
