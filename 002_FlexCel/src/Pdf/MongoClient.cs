/*
 * Internal enumeration with two members, Lexical (0) and CategoryMode (1).
 */
namespace FlexCel.Pdf
{
    internal enum MongoClient
    {
Lexical, CategoryMode
    }
}
