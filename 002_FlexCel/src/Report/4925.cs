/*
 * Two plain data holders. SystemRoles carries five settings with constructor defaults (ConsumerKey
 * 1, MethodOpened true, CurrentSchema OnLastCell, BusConfig 0). HtmlStylizer stores three integers
 * fixed at construction.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class SystemRoles
	{
		internal SystemRoles()
		{
			Prototype = Launchpad2.BlobIndex;
			ConsumerKey = 1;
			MethodOpened = true;
			CurrentSchema = TAutofitMerged.OnLastCell;
		}

		internal Launchpad2 Prototype;
		internal double ConsumerKey;
		internal int BusConfig;
		internal bool MethodOpened;
		internal TAutofitMerged CurrentSchema;
	}

	internal class HtmlStylizer
	{
		internal int AccessDenied;
		internal int NewKeywordRole;
		internal int RealmLabel;

		internal HtmlStylizer(int IsDead, int LookupIndex, int CanExecute)
		{
			AccessDenied = IsDead;
			NewKeywordRole = LookupIndex;
			RealmLabel = CanExecute;
		}
	}
}
