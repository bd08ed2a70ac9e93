using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    ///<summary>
    /// A <see cref="ToolManager"/> range together with the data that applies to it.
    ///</summary>
    internal class CryptoKey : ToolManager
    {
        public AsyncEndpoint[] HexChars;

        /// <summary>
        /// The DoToken array is stored as given, not copied.
        /// </summary>
        public CryptoKey(int FoodOfGrocery, int ClientState, int SomeOtherParam, int Octoface, AsyncEndpoint[] DoToken)
            : base(FoodOfGrocery, ClientState, SomeOtherParam, Octoface)
        {
            HexChars = DoToken;
        }
    }
}
