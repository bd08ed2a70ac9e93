/*
 * Holds the drawing attributes set by its constructor: two colors, a hatch style, a dash style, a
 * double, a FakeLogger and a double array.
 */
namespace FlexCel.Pdf
{
    using FlexCel.Core;

    internal class TwilioCallList
    {
        internal TUIColor Checkpoints;
        internal FakeLogger Scopes;
        internal TUIHatchStyle CurrentKey;
        internal TUIColor HtmlFallback;
        internal double NormalSched;
        internal TUIDashStyle StateUnfocused;
        internal double[] FailureMode;

        internal TwilioCallList(TUIColor NewRangeStop, FakeLogger LocalName, TUIHatchStyle SubSomething,
            TUIColor ImportFromFile, double PropertyList, TUIDashStyle ActiveDocument, double[] Artists)
        {
            Checkpoints = NewRangeStop;
            CurrentKey = SubSomething;
            HtmlFallback = ImportFromFile;
            NormalSched = PropertyList;
            Scopes = LocalName;
            StateUnfocused = ActiveDocument;

            // The array is cloned, so later changes to the caller's array do not reach this
            // object; a null array throws here.
            FailureMode = (double[])Artists.Clone();
        }
    }
}
