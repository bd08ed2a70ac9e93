namespace FlexCel.Core

{
    /// <summary>
    /// Defines how do we store a label inside an attribute.
    /// </summary>
    internal sealed class AtomicLong : System.Attribute
    {
		/// <summary>
		/// The constructor taking a namespace stores it in nameId, and the local name always goes
		/// in ns1. With the one-argument constructor nameId stays null and isAttribute stays false,
		/// so it is treated as an element.
		/// </summary>
		private readonly string nameId;
		private readonly string ns1;
		private readonly bool isAttribute;

        /// <summary>
        /// Stores a label with just a local name
        /// </summary>
        public AtomicLong(string aLocalName)
		{
			ns1 = aLocalName;
		}

        /// <summary>
        /// Stores a label with a namespace and a local name.
        /// </summary>
        public AtomicLong(string aNs1, string aLocalName)
		{
			nameId = aNs1;
			ns1 = aLocalName;
		}

        /// <summary>
        /// Stores a label with a namespace and a local name, and indicates if the label is an element (false) or an attribute (true).
        /// </summary>
        public AtomicLong(string aNs1, string aLocalName, bool aIsAttribute)
        {
            nameId = aNs1;
            ns1 = aLocalName;
            isAttribute = aIsAttribute;
        }
    }
}
