/*
 * Collects objects for one object stream. OnEndRequest appends object bytes to a buffer, and
 * GetSqlName records an object number with the current byte offset. SchedulePurge then writes
 * everything as one ObjStm object through the given writer. The bytes are written either raw or,
 * when the flag is set, run through a PInvokeInfo.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal partial class CompatMixins : IDisposable
	{
		public int InternalIpEnv;
		private readonly MemoryStream ProfileFields = new MemoryStream();
		private readonly List<MatcherHelpers> MaxResults = new List<MatcherHelpers>();
		private readonly bool FileFound;

		public CompatMixins(bool Capabilities)
		{
			// -1 means no object id has been reserved yet; SimpleObjectC.GetBackend assigns it.
			InternalIpEnv = -1;
			FileFound = Capabilities;
		}

		public void GetSqlName(int NullableEnum)
		{
			// The offset is the total bytes appended so far; for example, after 10 bytes
			// GetSqlName(7) records object 7 at offset 10.
			MaxResults.Add(new MatcherHelpers(NullableEnum, IsByRef));
		}

		public void OnEndRequest(byte[] SubtypeId, int CodeColumn, int BigInteger)
		{
			ProfileFields.Write(SubtypeId, CodeColumn, BigInteger);
			IsByRef += BigInteger;
		}

		private long IsByRef;

		public void SchedulePurge(SimpleObjectC AccountKey, ArraySeq_bool CopyMerged)
		{
			// When nothing has been collected, no object is written at all.
			if (MaxResults.Count == 0) return;

			int ColumnReports;
			byte[] Index = PopulateList(out ColumnReports);

			byte[] ProfileId;
			byte[] HelpMethod;
			HasView(Index, out ProfileId, out HelpMethod);

			CV_fldattr.SetIsChecked(CopyMerged, AccountKey, InternalIpEnv);

			ReplayStorage.InferWithType(AccountKey);
			ReplayStorage.CreateEventA(AccountKey, TPdfToken.TypeName, TPdfToken.ObjStmName);
			// Length covers both parts, which are both written below; the second part is skipped
			// when it is empty.
			ReplayStorage.MultiLanguage(AccountKey, TPdfToken.LengthName, ProfileId.Length + HelpMethod.Length);
			ReplayStorage.MultiLanguage(AccountKey, TPdfToken.NName, MaxResults.Count);
			ReplayStorage.MultiLanguage(AccountKey, TPdfToken.FirstName, ColumnReports);

			if (FileFound)
			{
				FieldAccessor.SetEndOfFile(AccountKey);
			}
			ReplayStorage.ForwardEmail(AccountKey);
			FieldAccessor.ColumnText(AccountKey);
			AccountKey.GetRuleSet(ProfileId);
			if (HelpMethod.Length > 0)
				AccountKey.GetRuleSet(HelpMethod);
			FieldAccessor.AddOnce(AccountKey);
			CV_fldattr.TestBookmark(AccountKey);
		}

		private void HasView(byte[] PressAnyKey, out byte[] AdjustSubject, out byte[] PropInt)
		{
			if (FileFound)
			{
				// Header and body pass through one PInvokeInfo into a single buffer, so the second
				// output is left empty.
				using (var pi = new PInvokeInfo())
				using (var msOut = new MemoryStream())
				{
					pi.ClearForUpdate();
					pi.TestSerialize2(PressAnyKey, 0, msOut);
					pi.TestSerialize2(ProfileFields.ToArray(), 0, msOut);
					pi.MoreParens(msOut);

					AdjustSubject = msOut.ToArray();
					PropInt = BusyLock.ExecuteQuery<byte>();
				}
			}
			else
			{
				AdjustSubject = PressAnyKey;
				PropInt = ProfileFields.ToArray();
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (ProfileFields != null) ProfileFields.Dispose();
			System.GC.SuppressFinalize(this);
		}
		#endregion

		public int AutoCreate
		{
			get { return MaxResults.Count; }
		}
	}
}
