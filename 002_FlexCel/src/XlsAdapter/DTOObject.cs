/*
 * Wraps a DatabaseSchema and forwards its id, sizes and output to it, adding only a fixed integer
 * that replaces the one the caller passes to FindTool.
 */
namespace FlexCel.XlsAdapter
{
        internal class DTOObject : TheBuildMethod
        {
            internal readonly int FileSystemRaw;

            internal readonly DatabaseSchema CurrentResult;

            internal DTOObject(DatabaseSchema IsRecording, int FooterView)
            {
                FileSystemRaw = FooterView;
                CurrentResult = IsRecording;
            }

            internal override int RawValues
            {
                get
                {
                    return CurrentResult.RawValues;
                }
            }
            internal override int GetIntProperty()
            {
                return CurrentResult.GetIntProperty();
            }
            internal override int HistCount()
            {
                return CurrentResult.HistCount();
            }
            internal override void FindTool(JReMatcher RawJson, CompletionData StringC, int Encyclopedia)
            {
                // Encyclopedia is ignored; the stored FileSystemRaw goes to the wrapped object
                // instead.
                CurrentResult.FindTool(RawJson, StringC, FileSystemRaw);
            }

            protected override TheBuildMethod TestEditRed(FakePolicy3 MessageVersion)
            {
                // The wrapped object is copied through SearchWraps, while FileSystemRaw carries
                // over unchanged.
                return new DTOObject((DatabaseSchema)SearchWraps(CurrentResult, MessageVersion), FileSystemRaw);
            }
        }
}
