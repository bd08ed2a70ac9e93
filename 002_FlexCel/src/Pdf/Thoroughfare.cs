/*
 * Wraps a list of ItemBase records; the second constructor starts it with one record built from a
 * byte array and a width, all other metrics zero.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    /// <summary>
    /// A list of character infos.
    /// </summary>
    internal class Thoroughfare
    {
        public readonly List<ItemBase> REFVALUE;

        public Thoroughfare()
        {
            REFVALUE = new List<ItemBase>();
        }

        public Thoroughfare(byte[] aData, double aWidth)
        {
            REFVALUE = new List<ItemBase>(1);
            REFVALUE.Add(new ItemBase(aData, aWidth));
        }
    }
}
