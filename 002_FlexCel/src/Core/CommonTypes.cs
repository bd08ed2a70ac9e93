/*
 * Returns the last N characters of a string, or the whole string when N is at least its length.
 */
namespace FlexCel.Core
{
  internal sealed class CommonTypes : AboutDialog
  {
    internal CommonTypes(int DesiredWidth, TParsedTokenKind ServerVersion, TFunctionAndCache ModFlags)
      : base(DesiredWidth, ServerVersion, ModFlags)
    {
    }

    internal override object GenResult(string MetaReadRole, int LastDocument)
    {
      // For "hello" and 2, the index is 5 - 2 = 3, so Substring gives "lo". An index of zero or
      // less means the string is too short, and it comes back whole.
      int index = MetaReadRole.Length - LastDocument;
      return index > 0 ? (object) MetaReadRole.Substring(index, LastDocument) : (object) MetaReadRole;
    }
  }
}
