#if (MONOANDROID || COCOA)

namespace FlexCel.Render
#else

namespace FlexCel.Pdf
#endif
{
    internal class OrderDTO
    {
      internal BehaviorSpec LineBottom;
      internal int StartPos;

      internal OrderDTO(BehaviorSpec PendingRequest, int Department)
      {
          LineBottom=PendingRequest;
          StartPos=Department;
      }
    }
}
