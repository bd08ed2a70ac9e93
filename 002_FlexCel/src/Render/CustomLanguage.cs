/*
 * Pairs a cell range with a rectangle, both set by the constructor and kept as fields.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class CustomLanguage
    {
      internal TUIRectangle FlushDelay;


      internal TXlsCellRange LineBreak;

      public CustomLanguage(TXlsCellRange TopEvent, TUIRectangle Color)
    {

      FlushDelay = Color;

      LineBreak = TopEvent;
    }

    }
}
