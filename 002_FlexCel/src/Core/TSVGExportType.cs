namespace FlexCel.Core
{
	/// <summary>
	/// What an SVG export writes around the svg element.
	/// </summary>
	public enum TSVGExportType
	{
		/// <summary>A whole xml document, with its xml declaration.</summary>
		All,

		/// <summary>Only the svg element, with no xml declaration, to go inside another document such as an HTML page.</summary>
		NoXmlDeclaration
	}
}
