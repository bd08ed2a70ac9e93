/*
 * Parses a record holding two strings, keeping the first in HasValue and the second in
 * WriteThrough. The remaining overrides return fixed results: WordBoundary2 gives null, ScanTypes
 * does nothing, the two int methods give 0 and AbsolutePath gives 2196.
 */
namespace FlexCel.XlsAdapter
{
    internal class TypeInference : WhitespaceNode
    {
        #region Variables
        /// <summary>
        /// Second string read from the record data.
        /// </summary>
        public string WriteThrough;
 
		/// <summary>
		/// First string read from the record data.
		/// </summary>
		public string HasValue;
 
		#endregion

        #region Constructors
        internal TypeInference(int OnFirstWrite, byte[] TheCookie )
		{
			long len;
 
			// The first string starts at byte 16, with an argument read from offset 12 of the same
			// data.
			CaseLabel.GetFolderValue(true, TheCookie, 16, true, BaseToken.GetVariables(TheCookie, 12), out HasValue, out len);
			// Starting at 16 + len places the second string right after the first; len is then
			// overwritten by this call.
			CaseLabel.GetFolderValue(true, TheCookie, 16 + (int)len, true, BaseToken.GetVariables(TheCookie, 14), out WriteThrough, out len);
 
        }
		#endregion

        #region Methods


        protected override WhitespaceNode WordBoundary2(ParseMode ZOrder)
        {
            return null;
        }

        internal override void ScanTypes(WithClause ServerCount, OAuthHybrid PropertyList, int PreRequest) { }
        #endregion

        #region Properties
        internal override int TestIntersect()
        {
            return 0;
        }

        internal override int ShouldBeTrue()
        {
            return 0;
        }

        internal override int AbsolutePath
        {
            get { return 2196; }
        }

        #endregion

    }
}
