/*
 * Holds four integer slots and an optional ChromedEnpoint. WithEventType fills them from the
 * parser, and RenameArea writes them back under the name "rangeSet". The other methods pass to
 * WorkRead only when it exists.
 */
using System.Globalization;
using System.Xml.Serialization;
using System.Linq;
namespace FlexCel.XlsAdapter
{
 internal class SymWriter
 {
  /// <summary>
  /// Slot i is written under the name "i" + (i + 1), so the slots are named i1 to i4; -1 means
  /// absent.
  /// </summary>
  private readonly int[] LocalModeAuth = new int[4];

  public SymWriter()
  {
   for (int i = 0; i < LocalModeAuth.Length; i++)
   {
    LocalModeAuth[i] = -1;
   }
  }
  private ChromedEnpoint WorkRead = null;

  internal void RenameArea(Router3 Issuer)
  {
   Issuer.WndProc("rangeSet");
   for (int i = 0; i < LocalModeAuth.Length; i++)
   {
    // Negative slots are not written; for example, slot 0 holding 5 is written as i1 = 5.
    if (LocalModeAuth[i] >= 0) Issuer.GetPrefix("i" + (i + 1).ToString(CultureInfo.InvariantCulture), LocalModeAuth[i]);
   }
   if (WorkRead != null) WorkRead.NormalMode1(Issuer);
   Issuer.ForAll();
  }

  internal static SymWriter WithEventType(IntParser WaitingForLock)
  {
   SymWriter obj = new SymWriter();
   for (int i = 0; i < obj.LocalModeAuth.Length; i++)
   {
    // A missing value gives -1, which RenameArea will then skip.
    obj.LocalModeAuth[i] = WaitingForLock.RespondNull("i" + (i + 1).ToString(CultureInfo.InvariantCulture), -1);
   }
   obj.WorkRead = new ChromedEnpoint();
   obj.WorkRead.Disconnect(WaitingForLock);
   // Runs after WorkRead has read its part, so the parser moves past this element only once.
   WaitingForLock.ReadAttributes();
   return obj;
  }

  internal void BeforeRollback(FlexCel.Core.TXlsCellRange TextViewState, int HalfAnHour, int ModelResult, FakePolicy3 MyCookie)
  {
   if (WorkRead != null) WorkRead.BoolToInt(TextViewState, HalfAnHour, ModelResult, MyCookie);
  }

  internal void ColumnCount(FlexCel.Core.TXlsCellRange ExplainEndKey, int SkillEvents, int InMainThread, FakePolicy3 DownloadPath)
  {
   if (WorkRead != null) WorkRead.SpriteImages(ExplainEndKey, SkillEvents, InMainThread, DownloadPath);
  }

  internal void ParseLineRange(string Assistant, string IsEndTag)
  {
   if (WorkRead != null) WorkRead.JoinInto(Assistant, IsEndTag);
  }
 }
}
