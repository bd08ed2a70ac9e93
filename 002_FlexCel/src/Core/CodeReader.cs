/*
 * Internal enumeration of six members with default numbering from zero.
 */
namespace FlexCel.Core
{
    internal enum CodeReader
    {
        InputVariables, TypeForwarders, NumRefires, NearestWeekday, DeletejobField, NameField
    }
}
