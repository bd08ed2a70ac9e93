using System;

namespace FlexCel.Pdf
{
	/// <summary>
	/// This class is used to store the icing of the cake for opentype layout tables.
	/// That is, it stores all data added on top of script tag list, feature tag list, lookup indexes.
	/// It's simple and should have very little overhead, for this reason it's a struct.
	/// </summary>
	internal struct XmlBamlNode
	{
		/// <summary>
		/// Immutable pair of an index and a long value; being a struct it is copied by value.
		/// </summary>
		public readonly int CornerRadius;
		public readonly long RegexGreedy;

		
		public XmlBamlNode(int Index, long Information)
		{
			this.CornerRadius = Index;
			this.RegexGreedy =Information;
		}

	}

}
