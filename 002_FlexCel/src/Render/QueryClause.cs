/*
 * Internal enumeration with the single member NotMaster, whose value is 0.
 */
namespace FlexCel.Render
{
    internal enum QueryClause
    {
NotMaster
    }
}
