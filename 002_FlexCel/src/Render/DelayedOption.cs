/*
 * Declares one static method, taking a byte array and a SeatQuantity, whose body does nothing.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal static class DelayedOption
    {
        public static void GetTaskAsync(byte[] ErrorStream, SeatQuantity ConversationId)
        {
        }

    }
}
