/*
 * Spells out a number as words, split into a whole part and a two-digit fractional part.
 * GetRecipient formats the absolute value with two decimals and adds a sign word for negatives. It
 * passes each part to ReadUsingInfo, which cuts the digits into groups of six from the right and
 * joins them with the largest place word. CreateInstance writes each group digit by digit, with
 * special words for certain ones and twos.
 */
using System;
using System.Globalization;
using System.Text;

namespace FlexCel.Core
{
  internal sealed class DestItem : BaseObject
  {
    /// <summary>
    /// Digit words indexed by digit value; index 0 is empty because zero digits are skipped, not
    /// spoken.
    /// </summary>
    private static readonly string[] VectorTag = new string[10]
    {
      "",
      "หนึ่ง",
      "สอง",
      "สาม",
      "สี่",
      "ห้า",
      "หก",
      "เจ็ด",
      "แปด",
      "เก้า"
    };
    /// <summary>
    /// Place words indexed by a digit's distance from the right end of its group, from 0 (empty) to
    /// 5. Index 6 is the word that joins one six-digit group to the next.
    /// </summary>
    private static readonly string[] RepositoryName = new string[7]
    {
      "",
      "สิบ",
      "ร้อย",
      "พัน",
      "หมื่น",
      "แสน",
      "ล้าน"
    };
    private const string CursorId = "บาท";
    private const string ReceiverMock = "สตางค์";
    private const string Required2 = "ลบ";
    private const string Endregion = "ถ้วน";
    private const string IgnoredObject = "ศูนย์";
    private const string DataSource = "เอ็ด";
    private const string Navigation = "ยี่";

    internal DestItem(TParsedTokenKind KeyFile, TFunctionAndCache SerializeJson)
      : base(KeyFile, SerializeJson)
    {
    }

    protected override object InvokeCommand(double NumberOfErrors, bool Constraint) => DestItem.GetRecipient(NumberOfErrors);

    /// <summary>
    /// A group of exactly "0" becomes the zero word, and any other group skips zero digits. A
    /// last-position 1 in a group of more than one digit uses DataSource instead of the plain digit
    /// word. In the second-to-last position, a 2 uses Navigation and a 1 gets no digit word, only
    /// the place word. For "21", the first digit appends Navigation plus place word 1, and the
    /// second appends DataSource plus the empty place word 0.
    /// </summary>
    private static void CreateInstance(string FilteredItems, StringBuilder IsDynamic)
    {
      if (FilteredItems == "0")
      {
        IsDynamic.Append("ศูนย์");
      }
      else
      {
        for (int index = 0; index < FilteredItems.Length; ++index)
        {
          // Subtracting 48 turns the ASCII digit character into its value 0–9; the caller has
          // already checked that each character is a digit.
          int num = (int) FilteredItems[index] - 48;
          if (num != 0)
          {
            if (index == FilteredItems.Length - 1 && num == 1 && FilteredItems.Length > 1)
              IsDynamic.Append("เอ็ด");
            else if (index == FilteredItems.Length - 2 && num <= 2)
            {
              if (num == 2)
                IsDynamic.Append("ยี่");
            }
            else
              IsDynamic.Append(DestItem.VectorTag[num]);
            IsDynamic.Append(DestItem.RepositoryName[FilteredItems.Length - index - 1]);
          }
        }
      }
    }

    private static void ReadUsingInfo(string DocType, StringBuilder MasterStatus)
    {
      if (DocType.Length == 0)
        return;
      // Takes the short leading group first so that the later groups are all six digits. Eight
      // digits give a first group of (8 - 1) % 6 + 1 = 2, then one group of 6.
      int length = (DocType.Length - 1) % 6 + 1;
      int startIndex = 0;
      while (true)
      {
        DestItem.CreateInstance(DocType.Substring(startIndex, length), MasterStatus);
        startIndex += length;
        if (startIndex < DocType.Length)
        {
          length = 6;
          // The group-joining place word goes between groups, never after the last one.
          MasterStatus.Append(DestItem.RepositoryName[6]);
        }
        else
          break;
      }
    }

    public static object GetRecipient(double HasYield)
    {
      StringBuilder IsDynamic = new StringBuilder();
      if (HasYield < 0.0)
        IsDynamic.Append("ลบ");
      // The invariant "0.00" format always puts a '.' before exactly two digits, so the split
      // below always finds both parts.
      string str1 = Math.Abs(HasYield).ToString("0.00", (IFormatProvider) CultureInfo.InvariantCulture);
      int length = str1.IndexOf('.');
      string str2 = str1.Substring(0, length);
      // Any non-digit in either part gives ErrNum and stops the spelling.
      for (int index = 0; index < str2.Length; ++index)
      {
        if (!char.IsDigit(str2[index]))
          return (object) TFlxFormulaErrorValue.ErrNum;
      }
      string str3 = str1.Substring(length + 1);
      for (int index = 0; index < str3.Length; ++index)
      {
        if (!char.IsDigit(str3[index]))
          return (object) TFlxFormulaErrorValue.ErrNum;
      }
      // The whole part is spelled unless it is "0" and there is a fraction, so 0.05 spells only
      // the fraction, while 0.00 spells the zero word. The whole-part unit word is added only if
      // something has been written, including the sign word.
      if (!(str2 == "0") || str3 == "00")
      {
        DestItem.ReadUsingInfo(str2, IsDynamic);
        if (IsDynamic.Length > 0)
          IsDynamic.Append("บาท");
      }
      if (str3 == "00")
      {
        IsDynamic.Append("ถ้วน");
      }
      else
      {
        // A leading zero is dropped so "05" is spelled as a single digit "5" rather than a
        // two-digit group.
        if (str3.StartsWith("0"))
          str3 = str3.Substring(1);
        DestItem.ReadUsingInfo(str3, IsDynamic);
        IsDynamic.Append("สตางค์");
      }
      return (object) IsDynamic.ToString();
    }
  }
}
