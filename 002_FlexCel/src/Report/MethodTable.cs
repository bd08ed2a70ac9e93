/*
 * Pairs a string array with an arbitrary object; the constructor stores both references as given.
 */
#pragma warning disable 1591
using FlexCel.Core;

namespace FlexCel.Report
{
internal class MethodTable
{
	internal string[] EmailTextBox;
	internal object Field2;
    public MethodTable(string[] FixedLength, object ServerVersion)
    {
        EmailTextBox = FixedLength;
        Field2 = ServerVersion;
    }

}
}
