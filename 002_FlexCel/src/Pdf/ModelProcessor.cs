/*
 * Writes a comment annotation from text contents and TPdfCommentProperties. TestGetIndexes puts
 * the subtype, contents, icon and optional opacity entries between the base calls GetNextState and
 * TryFindColumn.
 */
namespace FlexCel.Pdf;

internal class ModelProcessor : ProcSymIa64
{
    private readonly string SeqNoComparer;
    private readonly TPdfCommentProperties ForwardTimeout;
    internal ModelProcessor(double left, double right, double top, double bottom,
                                    string contents, TPdfCommentProperties props)
        : base(left, right, top, bottom)
    {
        SeqNoComparer = contents;
        ForwardTimeout = props;
    }

    internal override int IsATrueValue(PopType member)
    {
        // The base call runs first, and the value returned is MockModule3 rather than the base
        // result.
        base.IsATrueValue(member);
        return MockModule3;
    }

    protected override int y98bf126fdb0c4667ad9e7f1a6758ebab
    {
        get
        {
            // Text comments use 28; every other comment type takes the base value.
            if (ForwardTimeout.CommentType == TPdfCommentType.Text)
                return 28;
            return base.y98bf126fdb0c4667ad9e7f1a6758ebab;
        }
    }

    internal override void TestGetIndexes(SecondChrome x, PopType xref, IntHashTable ShadowRoot)
    {
        GetNextState(x, xref, ShadowRoot);
        // Enum names become PDF names, so CommentType Text is written as "/Text".
        NLogApiMerger.Intercept(x, TPdfToken.SubtypeName, "/" + FlexCel.Core.BaseType.EnumGetName(ForwardTimeout.CommentType));
        NLogApiMerger.ScanGetter(x, TPdfToken.ContentsName, SeqNoComparer);
        NLogApiMerger.Intercept(x, TPdfToken.NameName, "/" + FlexCel.Core.BaseType.EnumGetName(ForwardTimeout.Icon));

        // Opacity is written only when this writer flag is set; for example, 0.5 is written as
        // "0.5".
        if (x.e6b3b823dc72f47d59406a4cd5e1c01eb)
            NLogApiMerger.Intercept(x, TPdfToken.CAName, PdfConvert.DoubleToString(ForwardTimeout.Opacity));

        TryFindColumn(x, xref);
    }
}
