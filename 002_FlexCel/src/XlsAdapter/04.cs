/*
 * Two plain value structs that only carry data: NotAuthorized groups an XmlReader, a VisitorPlugin
 * and a string, and FoldingSection groups two strings and a byte array, each constructor storing
 * its arguments in matching fields.
 */
using FlexCel.Core;
using System.Xml; 

namespace FlexCel.XlsAdapter
{
    #region NotAuthorized
    internal struct NotAuthorized
    {
      internal XmlReader YyFinal;
      internal VisitorPlugin WwwForm;
      internal string Consumers;

      internal NotAuthorized(XmlReader RogueProperty, VisitorPlugin RegisterText, string AdoOptions)
      {
        YyFinal = RogueProperty;
        WwwForm = RegisterText;
        Consumers = AdoOptions;
      }
    }
    #endregion
  internal struct FoldingSection
    {
      public string FirstChild;
      public string Cres3;
      public byte[] ThisName;
      
      public FoldingSection(string JoinKeyword, string Address2, byte[] IsXrds)
      {
        FirstChild = JoinKeyword;
        Cres3 = Address2;
        ThisName = IsXrds;
      }
    }}
