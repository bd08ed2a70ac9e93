
/*
 * Names seventeen values numbered from 0 (JobDetail) to 16 (BinderFlags); because none has an
 * explicit number, inserting or moving a member renumbers every member after it.
 */
namespace FlexCel.Core
{
    internal enum FakePolicy5
    {
        JobDetail,
        Luminosity,
        Content,
        TextBrush,
        Entity,
        ErrorHandler,
        WorkerThreads,
        Assemblies,
        SendAsync,
        ActionMessage,
        ChainIndex,
        PluginPostfix,
        DraftOrder,
        CallConvWinapi,
        Credentials,
        FArgCount,
        BinderFlags 
    }
}
