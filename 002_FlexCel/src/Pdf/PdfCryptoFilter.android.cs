/*
 * Writes the object for a signature, whose content comes from a SpinOrbital, and passes
 * page-specific queries on to it. The id is reserved on first use and cached in IsInChar; while
 * SpinOrbital.IsReadonly is zero or less, the id is -1 and MatchMembers writes nothing.
 */
namespace FlexCel.Pdf
{
	internal class GoogleConsumer : ReplayStorage
	{
		public GoogleConsumer(TPdfSignature ScfEnergy)
		{
			IsInChar = -1;
			FindPrevious = 0;
			IgnoreCase = new SpinOrbital();
			GrfMode = ScfEnergy;
			// With a signature, a RestFnImpl is added and the SigFlagsName value becomes 3 instead
			// of 0.
			if (GrfMode != null)
			{
				IgnoreCase.CmdWhere(new RestFnImpl(GrfMode));
				FindPrevious = 3;
			}
		}

		internal int EmitArrayStore(ArraySeq_bool NamingStyle)
		{
			if (IgnoreCase.IsReadonly <= 0) return -1;
			if (IsInChar < 0)
			{
				IsInChar = NamingStyle.VerifyToken();
			}
			return IsInChar;
		}

		internal void MatchMembers(SimpleObjectC Permissions, ArraySeq_bool AutoScroll, FakePolicy1 FullNameCache)
		{
			if (IgnoreCase.IsReadonly <= 0) return;
			EmitArrayStore(AutoScroll);
			CV_fldattr.SetIsChecked(AutoScroll, Permissions, IsInChar);
			ReplayStorage.InferWithType(Permissions);
			ReplayStorage.ShowNodes(Permissions, TPdfToken.FieldsName, IgnoreCase.TestDayOfMonth(Permissions, AutoScroll, false));
			ReplayStorage.MultiLanguage(Permissions, TPdfToken.SigFlagsName, FindPrevious);
			ReplayStorage.ForwardEmail(Permissions);
			CV_fldattr.TestBookmark(Permissions);
			IgnoreCase.EndOfLine2(Permissions, AutoScroll, FullNameCache);
		}

		internal static int TestAsInt64(TPdfSignature InnerSelector, int LuisAction)
		{
			int page = 0;
            if (InnerSelector is TPdfVisibleSignature VisibleSignature)
			{
				page = VisibleSignature.Page - 1;
			}

            // Turns a visible signature's one-based Page into a zero-based index and clamps
            // out-of-range pages to the last one: with 5 pages, Page 2 gives 1, and Page 0 or 9
            // gives 4. Other signatures use 0.
            return page < 0 || page >= LuisAction ? LuisAction - 1 : page;
		}

		internal string LShiftLong(SimpleObjectC NonceContext, ArraySeq_bool DateOfBirth, int TraceLog, int SearchTerm)
		{
			// Only the page chosen by TestAsInt64 gets content; every other page gets an empty
			// string.
			if (TestAsInt64(GrfMode, SearchTerm) != TraceLog) return string.Empty;
			return IgnoreCase.TestDayOfMonth(NonceContext, DateOfBirth, true);
		}

		internal bool TestRelative(int SmtpPassword, int CanInvoke)
		{
			if (TestAsInt64(GrfMode, CanInvoke) != SmtpPassword) return false;
			return IgnoreCase.StartImmortal();
		}

		internal int IgnoreIfNull(SimpleObjectC TotalSize, ArraySeq_bool History)
		{
			return IgnoreCase.TryGet(TotalSize, History);
		}

		internal void GetTicks(SimpleObjectC RankCodeKey)
		{
			IgnoreCase.GetFieldGetter(RankCodeKey);
		}

		private int IsInChar;
		private readonly int FindPrevious;
		private readonly SpinOrbital IgnoreCase;
		[FlexCel.Core.Borrower]
		private readonly TPdfSignature GrfMode;
	}
}
