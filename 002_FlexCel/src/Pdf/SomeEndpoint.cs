/*
 * Owns a fixed array of Sample objects. HasInterfaces fills every slot with a new Sample, so the
 * indexer does not return null for a valid index.
 */
namespace FlexCel.Pdf

{
    internal class SomeEndpoint

    {

        private Sample[] TokenSecret;
        public void HasInterfaces(int EditMode)
        {
            TokenSecret = new Sample[EditMode];
            for (int i = 0; i < EditMode; i++) { TokenSecret[i] = new Sample(); }
        }

        public int FakeContainer
        {
            // 0 before HasInterfaces is called.
            get { return (TokenSecret == null) ? 0 : TokenSecret.Length; }
        }

        public Sample this[int TrimWhiteSpace]
        {
            get { return TokenSecret[TrimWhiteSpace]; }
        }
    }




}
