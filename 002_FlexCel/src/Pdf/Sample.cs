/*
 * Holds an ordered list of GacEntry handlers and two ushort values. EndInvoke sizes the list and
 * CreateSnapshot fills its slots.
 */
namespace FlexCel.Pdf

{
    internal class Sample

    {


        internal ushort WcfAccessToken;
        internal ushort OPUriSsl;
        internal GacEntry[] Cuisine;
        public void EndInvoke(int IsReadonly) { Cuisine = new GacEntry[IsReadonly]; }


        public void CreateSnapshot(int Verifier, GacEntry AuthorName) { Cuisine[Verifier] = AuthorName; }
        public bool GetInstance(bool Streams)
        {
            // True only when Streams is set and WcfAccessToken is exactly 8.
            return Streams && WcfAccessToken == 8;
        }
    }




}
