/*
 * Declares an internal enum mapping names to fixed integer codes.
 */
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// MultiThread is zero, so it is the default value.
    /// </summary>
    enum XrdsDocument { MultiThread = 0, LoopBegin = 0x216, UserStringHeap = 0x3d4, DocA1 = 0x542, TotalSend = 0x6E0, Ptrmode = 0x46A, Commiting = 0x7A8, IsSource = 0x800}
}
