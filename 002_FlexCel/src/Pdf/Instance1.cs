/*
 * Abstract base that gives each subclass its own new SettingStatus, TextEngine and WorkerRole
 * tables.
 */
namespace FlexCel.Pdf 
{
    internal abstract class Instance1
    {
        public SettingStatus ReqStream = new SettingStatus();
        public TextEngine Deserializers = new TextEngine();
        public WorkerRole PwcsName = new WorkerRole();
    }
}
