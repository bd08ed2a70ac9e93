/*
 * Internal enumeration of six members, explicitly numbered zero to five.
 */
namespace FlexCel.Core
{
    internal enum CopyStatus
    {
		MdAssem = 0,

        TemplateMatch = 1,

        IoPending = 2,

        DecrementRole = 3,

        RetryButton = 4,

		DbLock = 5,
    }
}
