/*
 * Splits rich text into lines that fit a given width and measures each line. FindOrders walks the
 * text one line feed at a time, asks ToBufferPool how many characters fit, moves the break back to
 * a space, and records each line with its size and descent in the caller's lists. Both methods
 * measure through DecodeBlob, which adds up the widths of the text's font runs and keeps the
 * tallest height. The two output lists are cleared on every FindOrders call, then hold one entry
 * per line in order.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member
namespace FlexCel.Render
{
  #region HtmlWriterHelper
  internal static class QueryOrdering
  {
    /// <summary>
    /// Narrows ByStreams, the count of characters from EmptyGuid, until their measured width is
    /// within LiteralValue; if the first measure already fits, ByStreams stays as given. It first
    /// guesses in proportion, e.g. 40 characters measuring 200 with a limit of 100 become
    /// Round(40*100/200)=20, never below 1, then corrects the guess one character at a time.
    /// </summary>
    internal static void ToBufferPool(OAuthPrincipal XrdsAutoAnswer, FindsEntity ThreadExecutor, double InitialValue, TRichString FileID,
        TUIFont YadisLocation, double LiteralValue, int EmptyGuid, ref int ByStreams)
    {
      double descent;
      double w = DecodeBlob(XrdsAutoAnswer, ThreadExecutor, InitialValue, YadisLocation, FileID.Substring(EmptyGuid, ByStreams), out descent).Width;

      if (w > LiteralValue)
      {
        //Approximate to the real length
        ByStreams = Math.Max((int)Math.Round(ByStreams * LiteralValue / w), 1);
        // The proportional guess is passed through BazView.Manual before measuring again, the same
        // call FindOrders uses to avoid ending a line on an incomplete letter.
        BazView.Manual(FileID.Value, EmptyGuid, ref ByStreams);

        w = DecodeBlob(XrdsAutoAnswer, ThreadExecutor, InitialValue, YadisLocation, FileID.Substring(EmptyGuid, ByStreams), out descent).Width;
        if (w > LiteralValue)
        {//getting smaller.
          // Shrinks by one until the text fits, stopping at 1 so a single wide character still
          // gets a line; BazView.Negation readjusts each shorter length.
          while (ByStreams > 1 && w > LiteralValue)
          {
            ByStreams = ByStreams - 1;
            BazView.Negation(FileID.Value, EmptyGuid, ref ByStreams);
            w = DecodeBlob(XrdsAutoAnswer, ThreadExecutor, InitialValue, YadisLocation, FileID.Substring(EmptyGuid, ByStreams), out descent).Width;
          }
        }
        else
        {//getting bigger
          // Grows a trial length one step at a time and keeps it only while it measures strictly
          // less than LiteralValue, so a text exactly as wide as the limit is not taken; the loop
          // ends at the first trial that does not fit.
          while (w < LiteralValue)
          {
            int len = ByStreams + 1;
            BazView.Manual(FileID.Value, EmptyGuid, ref len);
            w = DecodeBlob(XrdsAutoAnswer, ThreadExecutor, InitialValue, YadisLocation, FileID.Substring(EmptyGuid, len), out descent).Width;
            if (w < LiteralValue)
            {
              ByStreams = len;
            }
          }
        }
      }
    }

    /// <summary>
    /// Fills ArrayLength with the lines of ScopeVariables and KeysAsStrings with each line's
    /// descent, and returns in AppSecret the widest line and the sum of line heights. A width of
    /// zero or less, or an empty text, gives no lines and a zero size.
    /// </summary>
    internal static void FindOrders(OAuthPrincipal Surface, FindsEntity Finallyblock, double Writers, TRichString ScopeVariables, TUIFont Pathname, double CurrentLayout, TableType ArrayLength, out TUISize AppSecret, bool TypeName, TcpType KeysAsStrings, TAdaptativeFormats HttpOnly)
    {
      ArrayLength.Clear();
      KeysAsStrings.Clear();

      int i = 0;
      int l = 0;

      AppSecret = new TUISize(0, 0);

      if (CurrentLayout <= 0 || ScopeVariables.Value.Length <= 0)
      {
        return;
      }
      while (i < ScopeVariables.Value.Length)
      {
        int linePos = ScopeVariables.Value.IndexOf('\n', i);
        int maxLen = ScopeVariables.Value.Length - i;
        if (linePos >= 0) maxLen = linePos - i;

        // With TypeName set, fitting by width is skipped and each line holds one character, as
        // widened by BazView.Manual.
        if (TypeName)
        {
          l = 1;
          BazView.Manual(ScopeVariables.Value, i, ref l);
        }
        else
        {
          l = maxLen;
          ToBufferPool(Surface, Finallyblock, Writers, ScopeVariables, Pathname, CurrentLayout, i, ref l);

          if (l <= 0) l = 1; //If there is no room for even 1 character then just add one character (otherwise the wrap will enter an infinite loop).

          //Avoid leaving incomplete letters, such as accents at the end of the line.
          BazView.Manual(ScopeVariables.Value, i, ref l); //We want at least 1 character.

          // If the fitted part holds a space, the break moves back to just before a space so words
          // are not split; with no space, a long word is cut wherever the width ran out.
          if (ScopeVariables.Value.IndexOf(' ', i, l) >= 0)
          {
            int oneChar = 1;
            BazView.Manual(ScopeVariables.Value, i, ref oneChar);
            while (l > oneChar && l < maxLen && ScopeVariables.Value[i + l] != ' ')
            {
              l--;
            }
          }
          //trim the line before the end.
          while (l < maxLen && ScopeVariables.Value[i + l] == ' ') l++;
        }

        // The stored text stops at the line feed even when l counts past it, e.g. a line starting
        // on a line feed gets l=1 but MaxLen=0.
        int MaxLen = Math.Min(maxLen, l);
        TAdaptativeFormats Formats = TAdaptativeFormats.CreateEntry(HttpOnly, i, MaxLen);
        ArrayLength.Add(new JsonLists(ScopeVariables.Substring(i, MaxLen), true, 0, 0, Formats));
        //Ignore newline at the end of the string
        if (i + l < ScopeVariables.Value.Length && ScopeVariables.Value[i + l] == '\n')
        {
          ArrayLength[ArrayLength.Count - 1].Rotate90CW = false; //If there is a line feed, put false; 

          // For ab, line feed, line feed, cd, the first line skips its line feed here and then
          // moves to 3; the next line starts on the second line feed, which is not skipped, so it
          // becomes an empty line with l of 1 and moves to 4.
          if (i + l < ScopeVariables.Value.Length - 1 && ScopeVariables.Value[i] != '\n') i++; //to paint the empty line.
        }
        if (l + i >= ScopeVariables.Value.Length)
        {
          ArrayLength[ArrayLength.Count - 1].Rotate90CW = false; //last line has false.
        }

        i += l;

        double descent = 0;
        TRichString work = ArrayLength[ArrayLength.Count - 1].FieldProps;
        TUISize sz = DecodeBlob(Surface, Finallyblock, Writers, Pathname, work, out descent);

        // An empty line measures zero height, so it takes the height of "M" in the same font and
        // blank lines still take space.
        if (sz.Height == 0)
        {
          double asc;
          sz.Height = DecodeBlob(Surface, Finallyblock, Writers, Pathname, new TRichString("M"), out asc).Height;
        }
        TUISize zbefore = sz;
        // Improvements gets the width without trailing spaces, while AppSecret below uses the full
        // width including them.
        if ((work != null && work.Length > 0) && (work.ToString()[work.Length - 1] == ' '))
        {
          double asc2;
          zbefore = DecodeBlob(Surface, Finallyblock, Writers, Pathname, work.RightTrim(), out asc2);
        }
        ArrayLength[ArrayLength.Count - 1].Improvements = zbefore.Width;
        ArrayLength[ArrayLength.Count - 1].IsDependency = sz.Height;

        KeysAsStrings.Add(descent);
        if (AppSecret.Width < sz.Width) AppSecret.Width = sz.Width;
        AppSecret.Height += sz.Height;
      }
    }

    /// <summary>
    /// With no runs the whole text is measured in ReadBufferFull; otherwise it adds the width of
    /// the text before the first run, of each run up to the next run's start, and of the last run
    /// to the end, keeping the largest height. Values4 starts at the font's NewDate value and rises
    /// to the largest per-run value.
    /// </summary>
    internal static TUISize DecodeBlob(OAuthPrincipal DefaultFlags, FindsEntity TotalBytesSent, double StartTag, TUIFont ReadBufferFull, TRichString Postfixes, out double Values4)
    {
      Values4 = DefaultFlags.NewDate(ReadBufferFull); //just to have some measure.
      if (Postfixes.RTFRunCount == 0) return DefaultFlags.LoadSession(Postfixes.Value, ReadBufferFull);
      
      double width = 0;
      double height = 0;

      TUISize ws = DefaultFlags.GetLanguage(Postfixes.Value.Substring(0, Math.Min(Postfixes.RTFRun(0).FirstChar, Postfixes.Value.Length)), ReadBufferFull, new TPointF(0, 0));
      width = ws.Width;
      height = ws.Height;

      // Run start positions are clamped to the text length, and a run whose clamped span comes out
      // negative is skipped.
      for (int i = 0; i < Postfixes.RTFRunCount - 1; i++)
      {
        TFlxFont fBest = Postfixes.GetFont(Postfixes.RTFRun(i).FontIndex);
        // Each run's font is looked up at StartTag times the factor LocalSym derives from the
        // style, and the GivenCommands offset is added to both that run's height and its descent.
        LocalSym scaleNoshift = new LocalSym(fBest.Style);
        TUIFont fBa = TotalBytesSent.FindMembers(fBest, StartTag * scaleNoshift.BsonValueList); //Here we are not using PixToFont to avoid imprecisions on the width

        int firstPos0 = Postfixes.RTFRun(i).FirstChar;
        if (firstPos0 >= Postfixes.Length) firstPos0 = Postfixes.Length;
        int firstPos1 = Postfixes.RTFRun(i + 1).FirstChar;
        if (firstPos1 >= Postfixes.Length) firstPos1 = Postfixes.Length;
        firstPos1 -= firstPos0;

        if (firstPos1 < 0) continue;
        ws = DefaultFlags.GetLanguage(Postfixes.Value.Substring(firstPos0, firstPos1), fBa, new TPointF(0, 0));  
        width += ws.Width;
        height = Math.Max(height, ws.Height + scaleNoshift.GivenCommands(DefaultFlags, fBa));
        Values4 = Math.Max(Values4, DefaultFlags.NewDate(fBa) + scaleNoshift.GivenCommands(DefaultFlags, fBa));
      }

      // The last run extends to the end of the text and is measured with LoadSession, like a text
      // with no runs.
      TFlxFont f = Postfixes.GetFont(Postfixes.RTFRun(Postfixes.RTFRunCount - 1).FontIndex);
      LocalSym scaleY = new LocalSym(f.Style);
      TUIFont fPar = TotalBytesSent.FindMembers(f, StartTag * scaleY.BsonValueList); //Here we are not using PixToFont to avoid imprecisions on the width

      int firstPos = Postfixes.RTFRun(Postfixes.RTFRunCount - 1).FirstChar;
      if (firstPos >= Postfixes.Length) firstPos = Postfixes.Length;

      ws = DefaultFlags.LoadSession(Postfixes.Value.Substring(firstPos), fPar);
      width += ws.Width;
      height = Math.Max(height, ws.Height + scaleY.GivenCommands(DefaultFlags, fPar));
      Values4 = Math.Max(Values4, DefaultFlags.NewDate(fPar) + scaleY.GivenCommands(DefaultFlags, fPar));

      return new TUISize(width, height);
    }
  #endregion
  }
}
