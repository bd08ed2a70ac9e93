/*
 * Groups three strings with an array of xlsx attributes as one value type.
 */
namespace FlexCel.XlsAdapter
{
    struct SourceWithList	{		internal string GetByOID;		internal string BuildContent;		internal string DeclSecurity;		internal TXlsxAttribute[] FOREACH;	}
}
