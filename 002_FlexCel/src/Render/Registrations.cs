/*
 * Four named values, numbered explicitly from 0 through 3.
 */
using System;

namespace FlexCel.Render
{
    internal enum Registrations
    {
        InstanceOnly = 0,
        RefFinder = 1,
        Obsolete = 2,
        PrepareCount = 3,
    };

}
