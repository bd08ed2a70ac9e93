/*
 * Removes every character below a space (code 32) from the text and keeps all other characters in
 * order.
 */
using System.Text;

namespace FlexCel.Core
{
  internal sealed class VisualStates : NoiseData
  {
    internal VisualStates(TParsedTokenKind SizeOnDisk, TFunctionAndCache DataDirectory)
      : base(SizeOnDisk, DataDirectory)
    {
    }

    protected override object RelativeUrls(string CreatingStream, bool IndexFilePath)
    {
      StringBuilder stringBuilder = new StringBuilder(CreatingStream);
      // Walks backwards so each removal shifts only characters that have already been checked;
      // going forward would skip the character after each removal.
      for (int index = CreatingStream.Length - 1; index >= 0; --index)
      {
        if (stringBuilder[index] < ' ')
          stringBuilder.Remove(index, 1);
      }
      return (object) stringBuilder.ToString();
    }
  }
}
