/*
 * Holds a list of UserService entries; the second constructor starts the list with exactly one
 * entry made from a byte array and a double.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf;

internal class LeafReal32
{
    public readonly List<UserService> SomeValue;

    public LeafReal32()
    {
        SomeValue = new List<UserService>();
    }

    public LeafReal32(byte[] ReturnToken, double CtorInfo)
    {
        SomeValue = new List<UserService>(1);
        SomeValue.Add(new UserService(ReturnToken, CtorInfo));
    }
}
