/*
 * Plain value holding two strings and a byte array, assigned directly by the constructor with no
 * checks; the array reference is stored as given.
 */
namespace FlexCel.XlsAdapter
{
    internal struct VBDemo
    {
        public string TypeElement;

        public string VOLATILE;

        public byte[] SubStructInfo;

        public VBDemo(string typeElement, string vOLATILE, byte[] subStructInfo)
        {
            TypeElement = typeElement;
            VOLATILE = vOLATILE;
            SubStructInfo = subStructInfo;
        }
    }
}
