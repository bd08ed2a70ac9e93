/*
 * Holds two ConfigOption arrays and one HelpBuilder array on top of the AssetFinder base. Each is
 * filled in two steps: a sizing method allocates the array, then a setter stores one element at a
 * given index. A setter throws if its array was never allocated or the index is outside its size.
 */
namespace FlexCel.Pdf
{
    internal class AnnotationList : AssetFinder
    {
        ConfigOption[] Prepare0;
        ConfigOption[] SWITCH;
        HelpBuilder[] CFileName;

        internal void ReadMethods(int OAuthChannel)
        {
            Prepare0 = new ConfigOption[OAuthChannel];
        }
        internal void SendAssertion(int IsReadOnly)
        {
            SWITCH = new ConfigOption[IsReadOnly];
        }
        internal void SetAsIncoming(int ServiceUris, ConfigOption Extends)
        {
            Prepare0[ServiceUris] = Extends;
        }
        internal void DeleteCore(int HasWarnings, ConfigOption ListItemValue)
        {
            SWITCH[HasWarnings] = ListItemValue;
        }

        internal void FetchChildren(int ByteArray)
        {
            CFileName = new HelpBuilder[ByteArray];
        }
        internal void OnStatus(int ImageSource, HelpBuilder IsDebuggable)
        {
            CFileName[ImageSource] = IsDebuggable;
        }
    }
}
