using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Plain value pair of a string and a ConvCast. Because it is a struct, assignment copies both
	/// fields.
	/// </summary>
	internal struct EntityResolver 
	{
		#region Variables
		public string IfKeywordRole;
		public ConvCast FdPublic;
		#endregion

		#region Constructor
		public EntityResolver(string Timezone, ConvCast RChevronToken)
		{
			this.IfKeywordRole = Timezone;
			this.FdPublic = RChevronToken;
		}
		#endregion

	}
}
