/*
 * Three-argument formula that extracts a substring by 1-based start and length. GetEventProps
 * fetches length, start and text in that order and returns the first error it meets. If any
 * argument is an array, AddLayoutInfo shapes a result array and each cell is computed from
 * matching elements. Otherwise a single substring is returned.
 */
namespace FlexCel.Core
{
	internal sealed class VersionedEvent: ViewModel1
	{
		private static object TestMapMember(string keyName, int startIndex, int length)
		{
			// A start below 1 is #VALUE!, not an empty string, and so is a negative length.
			if (startIndex < 1 || length < 0) return TFlxFormulaErrorValue.ErrValue;
			// A start past the end gives an empty string, so "abc" with start 5 yields "".
			if (startIndex - 1 < 0 || startIndex - 1 >= keyName.Length) return string.Empty;
			// Length is clipped to the remaining text: "abcdef" with start 5 and length 10 becomes
			// length 2, giving "ef".
			if (startIndex - 1 + length > keyName.Length) length = keyName.Length - (startIndex - 1);
			return keyName.Substring(startIndex - 1, length);
		}

		internal override object GetEventProps(ThingOne secondArray, CurvesDialog thirdArray, BasicBehavior x, AttributeRoute cf, ImportsClause calcInfo)
		{
      object[,] lenArray = null;
			object[,] startNumArray = null;
      object[,] textArray = null;
      int len = 0;
      // Each fetch fills a scalar, or an array when the argument is one.
      object err = CountComparer.GetAll(secondArray, thirdArray, cf, calcInfo, ref len, out lenArray);
      if (err != null) return err;
      int start = 0;
      err = CountComparer.GetAll(secondArray, thirdArray, cf, calcInfo, ref start, out startNumArray);
      if (err != null) return err;
      string text = string.Empty;
      err = CountComparer.CanInsert(secondArray, thirdArray, cf, calcInfo, ref text, out textArray);
      if (err != null) return err;

      if (lenArray != null || textArray != null || startNumArray != null)
      {
        object[,] result;
        CountComparer.AddLayoutInfo(ref lenArray, ref textArray, ref startNumArray, len, text, start, out result);
        for (int r = 0; r < result.GetLength(0); r++)
        {
          for (int c = 0; c < result.GetLength(1); c++)
          {
            // A false return moves on to the next cell without computing a substring for this one.
            if (!CountComparer.SetOrder(ref result, ref lenArray, r, c, out len)) continue;
            if (!CountComparer.SetOrder(ref result, ref startNumArray, r, c, out start)) continue;
            if (!CountComparer.AddMemberMap(ref result, ref textArray, r, c, out text)) continue;
            result[r, c] = TestMapMember(text, start, len);
          }
        }
				return CountComparer.SetPixel(result);
			}

      //Non array arguments.
      return TestMapMember(text, start, len);
		}
		public VersionedEvent(FirstEnum argMap, ButtonEvents events)
			: base(3, argMap, events)
		{
		}
	}
}
