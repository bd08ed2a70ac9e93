/*
 * Declares four values from 0 to 3, and SearchService, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum LinqExtensions
    {
        SearchService = 0,
        IsScavenged = 1,
        MdVirtual = 2,
        QuotedString = 3
    }
}
