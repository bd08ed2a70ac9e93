/*
 * PersonWrapper writes a dictionary holding a DocMDP entry, under a key fetched from GetTypeSpec
 * once and then reused. StackSlot is a link entry that targets a page by 1-based number. When that
 * page exists, it writes Subtype, a Dest array with XYZ coordinates and a "Page n" Contents label.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class PersonWrapper : RegexReader
	{
		/// <summary>
		/// Stays -1 until ReleaseReader first runs with a non-negative argument; later calls return
		/// the same number.
		/// </summary>
		private int GoogleBase = -1;
		internal void CheckCharacter(JsonArray HasAwait, MetaDataImport ValueUser, int IsFreeOfCharge)
		{
			if (ReleaseReader(HasAwait, ValueUser, IsFreeOfCharge) < 0) return;

			if (IsFreeOfCharge < 0) return;

			MySpecificDto.StoreKey(ValueUser, HasAwait, GoogleBase);

			FindType(HasAwait);
			EventEntry(HasAwait, TPdfToken.DocMDPName, MySpecificDto.EntireBuffer(IsFreeOfCharge));
			DefineConstant(HasAwait);
			MySpecificDto.NeedsDummy(HasAwait);
		}

		internal int ReleaseReader(JsonArray Finder, MetaDataImport Average, int IsoDateLocal)
		{
			// A negative argument returns -1 without fetching or caching a key.
			if (IsoDateLocal < 0) return -1;
			if (GoogleBase < 0)
			{
				GoogleBase = Average.GetTypeSpec();
			}
			return GoogleBase;
		}
	}

	internal class StackSlot : ListBlobEntry
	{
		internal StackSlot(double TypeIsArray, double EventBus, double StringA, double RegexType, int ConfigLock, double Declaration, double IsCount)
			: base(TypeIsArray, EventBus, StringA, RegexType)
		{
			Director = ConfigLock;
			AnsiClass = Declaration;
			CodeOnly = IsCount;
		}

		internal override void ActivateItem(JsonArray HasSecurity, MetaDataImport IsIterator, RegSym UseExplict)
		{
			GetLanguage(HasSecurity, IsIterator);

			// When the page number is below 1 or above the page count, Subtype, Dest and Contents
			// are skipped, but the surrounding output still runs.
			if (!UseExplict.VerifyMembers(Director))
			{
				RegexReader.TestMapIdField(HasSecurity, TPdfToken.SubtypeName, TPdfToken.LinkName);
				RegexReader.EventEntry(HasSecurity, TPdfToken.DestName, SetToken(UseExplict));
				RegexReader.IsDataRecord(HasSecurity, TPdfToken.ContentsName, "Page " + Director.ToString(CultureInfo.InvariantCulture));
			}

			Unmap1(HasSecurity, IsIterator);
		}

		private string SetToken(RegSym CurrentUser)
		{
			// Director 3 reads the third page's stored key.
			int PageNumber = CurrentUser.EndBeginClear(Director);
			string PageToken = MySpecificDto.EntireBuffer(PageNumber);
			// Produces [page XYZ left top null]. A null zoom leaves the viewer's zoom unchanged.
			return TPdfToken.OpenArray.GetLine() + PageToken + TPdfToken.XYZName.GetLine() + " " + AnsiClass.CommitAsync() + " " + CodeOnly.CommitAsync() + " null" + TPdfToken.CloseArray.GetLine();
		}
		int Director;
		double AnsiClass;
		double CodeOnly;
	}
}
