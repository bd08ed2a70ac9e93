/*
 * Holds two names and two field-name arrays, set only by the constructor and returned through four
 * read-only properties. The arrays are returned as stored, so a change made on either side is seen
 * by the other.
 */
namespace FlexCel.Report
{
	#region Mock Classes
	internal class XmlMockAdapter
	{
		#region Private Fields
        private string FirstName;
        private string SecondName;
        private string[] FirstFields;
        private string[] SecondFields;
		#endregion

		#region Public Methods
        public XmlMockAdapter(string aFirstName, string aSecondName, string[] aFirstFields, string[] aSecondFields)
		{
            FirstName = aFirstName;
            SecondName = aSecondName;
            FirstFields = aFirstFields;
            SecondFields = aSecondFields;
		}

        public string[] NameKey {get{ return FirstFields; }}
        public string[] ByteProperty {get{ return SecondFields; }}
        public string PaddingLeft {get{ return FirstName; }}
        public string RemovePrefix {get{ return SecondName; }}
		#endregion
	}
	#endregion
}
