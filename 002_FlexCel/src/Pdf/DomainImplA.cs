/*
 * Base for named PDF resources: IsRelativeUrl writes the token name with LocationEvent appended,
 * then a reference to ProfileFields.
 */
using System.Text;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal abstract class DomainImplA
	{
		#region Variables
		protected int LocationEvent;
		protected int ProfileFields;

		private readonly TPdfToken pdfname;
		#endregion

		#region Constructors and Destructors
		protected DomainImplA(int NameId, TPdfToken name)
			
		{
			LocationEvent = NameId;
			pdfname = name;
		}
		#endregion

		#region Methods
		public void IsRelativeUrl(ModuleWriter stw, ActivityDay pw)
		{
			ListComparer.GetStartOfRun(stw, TPdfTokens.GetString(pdfname) + LocationEvent.ToString(CultureInfo.InvariantCulture) + " ");
			// The position is taken from pw only once, so later calls reuse the same value.
			if (ProfileFields <= 0) ProfileFields = pw.Redefine();
			LogRecordType.GetRedirect(stw, ProfileFields);
		}
#endregion
	}
}
