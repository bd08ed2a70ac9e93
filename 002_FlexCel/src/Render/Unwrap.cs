/*
 * Routes a NoLRUCache value to one of three static handlers, each given only the int argument.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
     internal class Unwrap
    {
        public void ScheduleJob(byte[] FinalValue, EmittedLinkTo SymMethod) { }

        /// <summary>
        /// Fullname, StartsLine and LeasedValue each map to a single handler; any other value
        /// matches no case and nothing runs.
        /// </summary>
        private static void TablesHeap(NoLRUCache Issue, long Page, int Profile)
        {
            switch (Issue)
            {
                case NoLRUCache.Fullname:
                    TryHandleUndo(Profile);
                    break;
                case NoLRUCache.StartsLine:
                    ViewCache(Profile);
                    break;
                case NoLRUCache.LeasedValue:
                    OnExpanding(Profile);
                    break;
            }
        }

        private static void TryHandleUndo(int Maths) { }

        private static void ViewCache(int RedirectDestination) { }

        private static void OnExpanding(int Level) { }
    }
}
