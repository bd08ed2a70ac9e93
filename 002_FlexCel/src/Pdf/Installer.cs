/*
 * Plain holder of numeric, byte-array and stream fields with no behaviour of its own; the
 * constructor only stores a reference to the given memory stream in MultiUpdate, leaving every
 * other field at its default.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal sealed class Installer
    {
        internal long HeadOfTf;
        internal long InheritsFrom;

        internal byte EqualValues;

        internal byte ClipFillType;
        internal byte SystemClass;
        internal byte Rsched;
        internal byte HashMethod;
        internal double LogPosition;
        internal double Callbacks;

        internal MemoryStream MultiUpdate;
        internal byte[] TheBehavior;
        internal byte[] ToolbarBottom;
        internal byte[] DockBarBottom;
        internal byte[] TaskFolderIds;

        internal Installer(MemoryStream s)
        {
            MultiUpdate = s;
        }

    }
}
