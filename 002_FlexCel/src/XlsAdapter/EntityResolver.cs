using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Plain value pair of a string and a TXlsxManualLayout. Because it is a struct, assignment copies both
	/// fields.
	/// </summary>
	internal struct EntityResolver 
	{
		#region Variables
		public string IfKeywordRole;
		public TXlsxManualLayout FdPublic;
		#endregion

		#region Constructor
		public EntityResolver(string Timezone, TXlsxManualLayout RChevronToken)
		{
			this.IfKeywordRole = Timezone;
			this.FdPublic = RChevronToken;
		}
		#endregion

	}
}
