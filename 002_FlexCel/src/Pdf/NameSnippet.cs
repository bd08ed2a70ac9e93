/*
 * Holds two colors, a CrazyEncoder, a hatch style, a dash style, a double and an array of doubles
 * as one set of values.
 */
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
#region RC
internal class NameSnippet
{
  internal TUIColor PopCount;
  internal CrazyEncoder NestedFamily;
  internal TUIHatchStyle TrueTypeFont;
  internal TUIColor Exterior;
  internal double IsOriginalFile;
  internal TUIDashStyle Resource;
  internal double[] MarkerPen;

  internal NameSnippet(TUIColor alterlinedifference, CrazyEncoder Family, TUIHatchStyle cchCaptionExcluding, TUIColor sizerPath, double rel, TUIDashStyle k, double[] rproto)
  {
    PopCount = alterlinedifference;
    TrueTypeFont = cchCaptionExcluding;
    Exterior = sizerPath;
    IsOriginalFile = rel;
    NestedFamily = Family;
    Resource = k;
    // The array is cloned so later changes to the caller's array don't alter this object; a null
    // array throws here.
    MarkerPen = (double[]) rproto.Clone();
  }

}
#endregion RC
}
