/*
 * Holds a table style name and four display flags and converts them to and from TTableStyle.
 * FromTTableStyle maps Name, ShowColumnStripes, ShowFirstColumn, ShowLastColumn and ShowRowStripes
 * onto the fields in declaration order, and AsTTableStyle passes them back in that same order.
 */
namespace FlexCel.XlsAdapter;

internal class ExitDelegate
{
    internal string NodeStack;
    internal bool LocalFilePath;
    internal bool ImplFlags;
    internal bool ToDeleteFiles;
    internal bool Starting;

    public ExitDelegate Clone()
    {
        return (ExitDelegate)MemberwiseClone();
    }

    public FlexCel.Core.TTableStyle AsTTableStyle()
    {
        return new FlexCel.Core.TTableStyle(this.NodeStack, this.LocalFilePath, this.ImplFlags, this.ToDeleteFiles, this.Starting);
    }

    public static ExitDelegate FromTTableStyle(FlexCel.Core.TTableStyle tableStyle)
    {
        return new ExitDelegate
        {
            NodeStack = tableStyle.Name,
            LocalFilePath = tableStyle.ShowColumnStripes,
            ImplFlags = tableStyle.ShowFirstColumn,
            ToDeleteFiles = tableStyle.ShowLastColumn,
            Starting = tableStyle.ShowRowStripes
        };
    }
}
