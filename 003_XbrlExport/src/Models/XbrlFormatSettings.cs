/*
 * Holds the options for formatting an export: XML header, byte order mark, a language attribute on
 * the root, comments, and a limit on decimal places. All values are set once in the constructor
 * and cannot change afterwards.
 */
using System;

namespace XbrlExport.Models
{
  public sealed class XbrlFormatSettings : ICloneable
  {
    public XbrlFormatSettings(bool useXmlHeader, bool useByteOrderMark, bool shouldAddLanguageAttributeToRoot,
      bool addComments, int maxNoOfDecimalsForFixedFormatDataObjects)
    {
      UseXmlHeader = useXmlHeader;
      UseByteOrderMark = useByteOrderMark;
      ShouldAddLanguageAttributeToRoot = shouldAddLanguageAttributeToRoot;
      AddComments = addComments;
      MaxNoOfDecimalsForFixedFormatDataObjects = maxNoOfDecimalsForFixedFormatDataObjects;
    }

    public bool UseXmlHeader { get; }

    public bool UseByteOrderMark { get; }

    public bool ShouldAddLanguageAttributeToRoot { get; }

    public bool AddComments { get; }

    public int MaxNoOfDecimalsForFixedFormatDataObjects { get; }

    /// <summary>
    /// Every property is get-only, so passing the five values to a new instance gives an equal and
    /// independent copy.
    /// </summary>
    public object Clone()
    {
      return new XbrlFormatSettings(UseXmlHeader, UseByteOrderMark, ShouldAddLanguageAttributeToRoot,
        AddComments, MaxNoOfDecimalsForFixedFormatDataObjects);
    }
  }
}
