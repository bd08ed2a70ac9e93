/*
 * Holds a record's index fields and two optional formulas. A formula first arrives as pending text
 * in RouteTries or LoadedJobs. AsReadOnly turns that text into MinCharacters or RelocCrc.
 * HandleContains makes an adjusted copy, and the other methods pass each call to whichever
 * formulas are present.
 */
using FlexCel.Core;
using System.Xml.Serialization;

namespace FlexCel.XlsAdapter
{
	internal class QValueList
	{
		internal string NumberOfJobs;
		internal string WritesQueue;
		internal int Ldnull;
		internal string NullLiteral;
		internal string OctalInteger;
		internal ThemeManager AllowNull;
		internal string Subscribers;
		internal string OAKLEY1024;
		/// <summary>
		/// These four index fields start at -1 until assigned.
		/// </summary>
		internal int ParentModule = -1;
		internal int PreDecrement = -1;
		internal int CalgMD5 = -1;
		internal int ComErrorMask = -1;
		internal ProactiveData MinCharacters;
		internal ProactiveData RelocCrc;
		/// <summary>
		/// Pending formula text for MinCharacters; cleared once AsReadOnly builds it.
		/// </summary>
		internal TTableFormula? RouteTries = null;
		/// <summary>
		/// Pending formula text for RelocCrc; cleared the same way.
		/// </summary>
		internal TTableFormula? LoadedJobs = null;
		internal UsingNamespace MemStreams;
		internal DerivedEvent HttpsProxy;

		public QValueList HandleContains(FakePolicy3 IsFlaged, int NextPage, int HasStackTrace, TXlsCellRange MessageOrdinal, bool TabsToSpaces)
		{
			// MemberwiseClone gives a shallow copy; the reference fields that need their own
			// objects are replaced below.
			QValueList result = (QValueList)MemberwiseClone();
			// With a null argument the copy's formula fields are cleared.
			if (IsFlaged == null) {result.MinCharacters = null; result.RelocCrc = null;}
			else
			{
				// Each formula gets a new object built from the offsets and range, not a shared
				// reference.
				if (MinCharacters != null) result.MinCharacters = MinCharacters.TestTDelegate(IsFlaged, NextPage, HasStackTrace, MessageOrdinal);

				if (RelocCrc != null) result.RelocCrc = RelocCrc.TestTDelegate(IsFlaged, NextPage, HasStackTrace, MessageOrdinal);
			}

			result.MemStreams = UsingNamespace.TryReadLast(MemStreams);
			if (HttpsProxy != null)
			{
				result.HttpsProxy = HttpsProxy.GetElementType();
			}

			if (IsFlaged != null)
			{
				// The indexes are remapped through the same argument that adjusted the formulas.
				result.ParentModule = IsFlaged.EnsureIndex(ParentModule);
				result.PreDecrement = IsFlaged.EnsureIndex(PreDecrement);
				result.ComErrorMask = IsFlaged.EnsureIndex(ComErrorMask);
			}
			return result;
		}

		public void EmitMoveNext(FakePolicy3 PrivateBinPath)
		{
			if (MinCharacters != null) MinCharacters.TestDistinctDZ(PrivateBinPath);
			if (RelocCrc != null) RelocCrc.TestDistinctDZ(PrivateBinPath);
		}

		public void TDivEx(TXlsCellRange PrevTokenKind, int SignUpLinkText, int JsonEncode, FakePolicy3 AddressExample)
		{
		}

		public void FindMethod(DynamicSchema HasParams)
		{
			if (MinCharacters != null) MinCharacters.InvokeMember(HasParams);
			if (RelocCrc != null) RelocCrc.InvokeMember(HasParams);
		}

		public void InvokeCallback(string NewImageWidth, string ValueAsInt)
		{
			if (MinCharacters != null) MinCharacters.SetGitConfig(NewImageWidth, ValueAsInt);
			if (RelocCrc != null) RelocCrc.SetGitConfig(NewImageWidth, ValueAsInt);
		}

		public void AsReadOnly(ExcelFile LockTime, LeafEnumerate TheImage)
		{
			// Clearing the pending value means a repeated call does not rebuild the formula from
			// text.
			if (LoadedJobs.HasValue)
			{
				// The sheet index comes from the id in TheImage.Connected.
				RelocCrc = new ProactiveData(ChangeColor(LockTime, LockTime.GetSheetIndexFromID(TheImage.Connected), LoadedJobs.Value.Formula), LoadedJobs.Value.IsArray);
				LoadedJobs = null;
			}
			if (RouteTries.HasValue)
			{
				MinCharacters = new ProactiveData(ChangeColor(LockTime, LockTime.GetSheetIndexFromID(TheImage.Connected), RouteTries.Value.Formula), RouteTries.Value.IsArray);
				RouteTries = null;
			}
		}

		/// <summary>
		/// Parses LabelIndent on sheet HttpSession; DeleteIfExists runs before ForbiddenIfNot
		/// produces the result.
		/// </summary>
		private TimerData ChangeColor(ExcelFile NavigateUri, int HttpSession, string LabelIndent)
		{
			NamespaceInfo myif = new NamespaceInfo(NavigateUri, HttpSession, false, LabelIndent, true);
			myif.DeleteIfExists();
			return myif.ForbiddenIfNot();
		} 
	}

	internal class DerivedEvent
	{
		internal bool NotModified;
		internal UsingNamespace Salt1;
		internal int AlphaLower;

		internal string RemainingSeats;
		internal string Delegation;

		public DerivedEvent GetElementType()
		{
			DerivedEvent res = (DerivedEvent)MemberwiseClone();
			// All other fields are copied by MemberwiseClone; only Salt1 is replaced.
			res.Salt1 = UsingNamespace.TryReadLast(Salt1);
			return res;
		}
	}

}
