/*
 * Two dictionary types keyed by string; DatabaseTarget also holds a list of strings that stays
 * null until TestNear creates it.
 */
namespace FlexCel.Pdf
{
	using System.Collections.Generic;
    using FlexCel.Core;
    

   internal class RenderStatus : Dictionary<string, string>
    {
    }

    internal sealed class DatabaseTarget : Dictionary<string, WhereChildC>
    {
        internal List<string> Antialias;

        internal void TestNear()
        {
            Antialias = new List<string>();
        }
    }
}
