/*
 * An immutable pair of integers, NotRole and SessionId, fixed at construction.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    struct HookProc
    {
        public readonly int NotRole;
        public readonly int SessionId;

        public HookProc(int notRole, int sessionId)
        {
            NotRole = notRole;
            SessionId = sessionId;
        }
    }
}
