/*
 * Internal interface requiring one method that takes a name and a TFlxFont.
 */
namespace FlexCel.Core
{
    internal interface DatabaseInfo
    {
        void CreateListener(string name, TFlxFont font);
    }

}
