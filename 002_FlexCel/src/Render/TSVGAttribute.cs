namespace FlexCel.Render
{
	/// <summary>
	/// An attribute of an SVG element: its name, value and, when it has one, the namespace of the name.
	/// </summary>
	public struct TSVGAttribute
	{
		/// <summary>
		/// Creates an attribute with no namespace.
		/// </summary>
		public TSVGAttribute(string aName, string aValue) : this(aName, aValue, null)
		{
		}

		/// <summary>
		/// Creates an attribute whose name is in the namespace <paramref name="aNamespace"/>.
		/// </summary>
		public TSVGAttribute(string aName, string aValue, string aNamespace)
		{
			Name = aName;
			Value = aValue;
			Namespace = aNamespace;
		}

		/// <summary>
		/// Local name of the attribute.
		/// </summary>
		public string Name;

		/// <summary>
		/// Value of the attribute.
		/// </summary>
		public string Value;

		/// <summary>
		/// Namespace uri of the name, or null when the attribute has no namespace.
		/// </summary>
		public string Namespace;
	}
}
