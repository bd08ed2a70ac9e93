namespace FlexCel.Core
{
	/// <summary>
	/// A custom property of a document.
	/// </summary>
	public struct TDocumentCustomProperty
	{
		/// <summary>
		/// A property with no name and no value, returned when a property doesn't exist.
		/// </summary>
		public static readonly TDocumentCustomProperty Empty = new TDocumentCustomProperty(null, null, 0, null, TDocumentCustomPropertyType.Unknown, null, null);

		/// <summary>
		/// Creates a custom property whose type is one of the known types.
		/// </summary>
		public TDocumentCustomProperty(string name, string fmtId, int pId, string linkTarget, TDocumentCustomPropertyType propType, string value)
			: this(name, fmtId, pId, linkTarget, propType, value, null)
		{
		}

		/// <summary>
		/// Creates a custom property; propTypeStr names the type in the file when propType is Unknown.
		/// </summary>
		public TDocumentCustomProperty(string name, string fmtId, int pId, string linkTarget, TDocumentCustomPropertyType propType, string value, string propTypeStr)
		{
			Name = name;
			FmtId = fmtId;
			PId = pId;
			LinkTarget = linkTarget;
			PropType = propType;
			Value = value;
			PropTypeStr = propTypeStr;
		}

		/// <summary>Name of the property.</summary>
		public string Name { get; }

		/// <summary>Format id (a GUID) of the property set.</summary>
		public string FmtId { get; }

		/// <summary>Id of the property in its set; ids below 2 are reserved.</summary>
		public int PId { get; }

		/// <summary>Name of the range the value comes from, for linked properties.</summary>
		public string LinkTarget { get; }

		/// <summary>Type of the value.</summary>
		public TDocumentCustomPropertyType PropType { get; }

		/// <summary>The value, as text.</summary>
		public string Value { get; }

		/// <summary>Name of the type in the file, when <see cref="PropType"/> is Unknown.</summary>
		public string PropTypeStr { get; }
	}
}
