using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Holds three integers, copied from the constructor arguments in the order given.
    /// </summary>
    internal class TextLocation
    {
        internal int BlobNotFound;
        internal int ExtraMembers;
        internal int FieldProps;

        internal TextLocation(int OpenWindows, int ResourceFiles, int NotNullTwo)
        {
            BlobNotFound = OpenWindows;
            ExtraMembers = ResourceFiles;
            FieldProps = NotNullTwo;
        }
    }
}
