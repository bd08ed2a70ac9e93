/*
 * Holds the measured runs of one piece of text; the empty constructor is filled run by run, as
 * Locate does, while the other holds one run with just the bytes and a width.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class TabTextElement
    {
        public readonly List<SecureModule> Assignment;

        public TabTextElement()
        {
            Assignment = new List<SecureModule>();
        }

        public TabTextElement(byte[] RemoteTrim, double CheckpointData)
        {
            Assignment = new List<SecureModule>(1);
            Assignment.Add(new SecureModule(RemoteTrim, CheckpointData));
        }
    }
}
