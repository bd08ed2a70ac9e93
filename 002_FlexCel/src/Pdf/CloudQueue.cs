/*
 * Wraps an optional signature in a list of entries and writes a dictionary with Fields and
 * SigFlags entries that points to them. The constructor adds one SimpleThunk for a non-null
 * signature and sets the flags value to 3. Without a signature the list stays empty, and the
 * writer methods return early or return a sentinel. GetFormValue reserves the object number
 * lazily, and CommonMethods reuses it. WriteTimestamp picks the page index of the signature, and
 * RequestEvents and SetCharBuffer act only on that page.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CloudQueue : RegexReader
	{
		/// <summary>
		/// -1 means no object number has been reserved yet; GetFormValue sets it once.
		/// </summary>
		private int Closing;
		/// <summary>
		/// Value written under SigFlags: 0 without a signature, 3 once one is added.
		/// </summary>
		private int OriginalPanel;

		private MvcApplication PriorityField;
		private TPdfSignature FnDo2;

		public CloudQueue(TPdfSignature FooterView)
		{
			Closing = -1;
			OriginalPanel = 0;
			PriorityField = new MvcApplication();
			FnDo2 = FooterView;

			if (FnDo2 != null)
			{
				PriorityField.Recalculate(new SimpleThunk(FnDo2));
				OriginalPanel = 3;
			}
		}

		internal int GetFormValue(MetaDataImport Logger)
		{
			// With no entries, no number is reserved and -1 is returned, so callers can skip the
			// dictionary.
			if (PriorityField.HasWarnings <= 0) return -1;

			if (Closing < 0) Closing = Logger.GetTypeSpec();

			return Closing;
		}

		internal void CommonMethods(JsonArray IdentityInsert, MetaDataImport MinHistory, CSharp779 References)
		{
			if (PriorityField.HasWarnings <= 0) return;

			// Makes sure Closing is assigned before StoreKey uses it, even if GetFormValue was
			// never called.
			GetFormValue(MinHistory);

			MySpecificDto.StoreKey(MinHistory, IdentityInsert, Closing);
			RegexReader.FindType(IdentityInsert);
			// Passing false makes TryReadBoolean wrap the references in array brackets.
			RegexReader.EventEntry(IdentityInsert, TPdfToken.FieldsName, PriorityField.TryReadBoolean(IdentityInsert, MinHistory, false));
			RegexReader.IsTimeIncluded(IdentityInsert, TPdfToken.SigFlagsName, OriginalPanel);

			RegexReader.DefineConstant(IdentityInsert);
			MySpecificDto.NeedsDummy(IdentityInsert);

			// Each entry is handed the stream only after this dictionary is closed.
			PriorityField.ReadAsDecimal(IdentityInsert, MinHistory, References);
		}

		internal static int WriteTimestamp(TPdfSignature IsDefType, int ShowSelection)
		{
			int ManifestChain = 0;
			 TPdfVisibleSignature sigtype = IsDefType as TPdfVisibleSignature;
			if(sigtype != null) ManifestChain = sigtype.Page - 1;

			// Out-of-range pages clamp to the last page: with 5 pages, Page 0 gives -1 and Page 9
			// gives 8, and both become 4. A signature that is not visible stays at index 0.
			if (ManifestChain < 0 || ManifestChain >= ShowSelection) ManifestChain = ShowSelection - 1;

			return ManifestChain;
		}

		internal string RequestEvents(JsonArray FireCount, MetaDataImport HasFixedSize, int IsInternal, int NextInChain)
		{
			// Only the page chosen by WriteTimestamp gets the reference list; every other page
			// gets an empty string. Passing true returns bare references without brackets.
			if (WriteTimestamp(FnDo2, NextInChain) != IsInternal) return string.Empty;

			return PriorityField.TryReadBoolean(FireCount, HasFixedSize, true);
		}

		internal bool SetCharBuffer(int BodyRegion, int ParamType)
		{
			int MacrosHtml = WriteTimestamp(FnDo2, ParamType);

			if (MacrosHtml != BodyRegion) return false;

			return PriorityField.DeleteAsync();
		}

		internal int SeqToTypeArray(JsonArray MaximumAge, MetaDataImport Domain)
		{
			return PriorityField.ScriptNames(MaximumAge, Domain);
		}

		internal void BindSetMember(JsonArray Sections)
		{
			PriorityField.RunCommandAs(Sections);
		}
	}
}
