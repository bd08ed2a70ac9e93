/*
 * Supplies reference tokens that carry a kind in CurrentHi, plus static helpers that wrap row and
 * column offsets back into range. Unsigned helpers fold a value into 0..max and signed ones into
 * -(max+1)/2..(max+1)/2-1 by repeatedly adding or subtracting max+1, with max picked from the
 * ExitDelegate. InvokeCallback shifts a coordinate and calls the abstract AddAssignment when the
 * result leaves range; MongoMaxKey's AddAssignment changes the kind, not the value. MongoMaxKey
 * overrides FindAllAs and OnesComplement so unflagged sums are wrapped instead of added plainly.
 */
namespace FlexCel.Core
{
	using System;

	#region PropertyRule

	internal abstract class PropertyRule: NotFound
	{
		protected OAuthProvider CurrentHi;
		internal PropertyRule(int CurrentBlock, OAuthProvider IsExplicit) : base(CurrentBlock) {CurrentHi = IsExplicit;}
		internal abstract void AddAssignment();
		/// <summary>
		/// GitHub gives 65535 &gt;&gt; 2 = 16383, DeftypeSym gives 65535, and RelationalMask or any
		/// other value gives FlxConsts.Max_Rows.
		/// </summary>
		internal static int ToMont(ExitDelegate BaseUri)
		{
			return BaseUri == ExitDelegate.GitHub? UInt16.MaxValue >> 2:
				BaseUri == ExitDelegate.DeftypeSym? UInt16.MaxValue:
				BaseUri == ExitDelegate.RelationalMask ? FlxConsts.Max_Rows:
				FlxConsts.Max_Rows;
		}

		/// <summary>
		/// Folds into 0..max: with max 16383, -1 becomes 16383 and 16384 becomes 0.
		/// </summary>
		internal static int DeleteFromAEL(int QueryOperators, ExitDelegate PropertyFunc)
		{
			int max = ToMont(PropertyFunc);
			while (QueryOperators < 0) QueryOperators += max+1;
			while (QueryOperators > max) QueryOperators -= max+1;
			return QueryOperators;
		}
		/// <summary>
		/// With the flag set the value is returned as is; otherwise it is folded into a signed
		/// range, so with max 65535 the range is -32768..32767 and 40000 becomes -25536.
		/// </summary>
		internal static int InternalCancel(int IsoDateUtc, bool Values6, ExitDelegate Applies)
		{
			if (Values6) return IsoDateUtc;
			int max = ToMont(Applies);
			int half = (max + 1)/2;
			int min = -half;
			int max_val = half - 1;

			//Adds BaseValue_Row to RelativeRow and Takes into account that -MaxRows= 0
			while (IsoDateUtc < min) IsoDateUtc += max+1;
			while (IsoDateUtc > max_val) IsoDateUtc -= max+1;
			return IsoDateUtc;
		}

		/// <summary>
		/// Column limit is FlxConsts.Max_Columns for RelationalMask and 255 for anything else; with
		/// 255, -1 becomes 255 and 256 becomes 0.
		/// </summary>
		internal static int CreateMetaInfo(int PauseRequested, ExitDelegate ScheduledItems)
		{
			int max = ScheduledItems == ExitDelegate.RelationalMask? FlxConsts.Max_Columns: 255; //For row is already -1..FlxConsts.MaxRows
			while (PauseRequested < 0) PauseRequested += max+1;
			while (PauseRequested > max) PauseRequested -= max+1;
			return PauseRequested;
		}
		/// <summary>
		/// Signed counterpart for columns: with max 255 the range is -128..127, so 200 becomes -56.
		/// </summary>
		internal static int AddMarshalInfo(int LabelToken, bool UsageTypes, ExitDelegate RunningSince)
		{
			if (UsageTypes) return LabelToken;
			int max = RunningSince == ExitDelegate.RelationalMask? FlxConsts.Max_Columns: 255; //For row is already -1..FlxConsts.MaxRows
			int half = (max + 1)/2;
			int min = -half;
			int max_val = half - 1;

			//Adds BaseValue_Row to RelativeRow and Takes into account that -MaxRows= 0
			while (LabelToken < min) LabelToken += max+1;
			while (LabelToken > max_val) LabelToken -= max+1;
			return LabelToken;
		}
		/// <summary>
		/// Same signed folding with the caller's maximum in IsAbsolute; for IsAbsolute 255, -129
		/// becomes 127.
		/// </summary>
		internal static int PrintToken(int NavigateToData, int IsAbsolute)
		{
			int half = (IsAbsolute + 1) / 2;
			int min = -half;
			int max_val = half - 1;

			//Adds BaseValue_Row to RelativeRow and Takes into account that -MaxRows= 0
			while (NavigateToData < min) NavigateToData += IsAbsolute+1;
			while (NavigateToData > max_val) NavigateToData -= IsAbsolute+1;
			return NavigateToData;
		}

		/// <summary>
		/// Accepts a sheet index in 1..IsUnhandled.SocketTimeout.SheetCount, a third argument in
		/// 0..FlxConsts.Max_Rows and a fourth in 0..FlxConsts.Max_Columns; anything outside returns
		/// false.
		/// </summary>
		internal static bool EntryPoint(DoubleOps IsUnhandled, int Sender, int RelativePath, int DeltaSinceLast)
		{
			if (Sender < 1 || Sender > IsUnhandled.SocketTimeout.SheetCount) return false;
			if (RelativePath < 0 || RelativePath > FlxConsts.Max_Rows || DeltaSinceLast < 0 || DeltaSinceLast > FlxConsts.Max_Columns) return false;
			return true;
		}
		internal override OAuthProvider IsNotId {get {return CurrentHi;}}
		/// <summary>
		/// Replaces the kind in place and returns the same instance; ExtraMembers is not read.
		/// </summary>
		internal override NotFound Test3655Case3(OAuthProvider AFloat, TextMap ExtraMembers){CurrentHi = AFloat; return this;}

		/// <summary>
		/// Normalizes the kind with NotFound.NancyEngine before testing it against the four listed
		/// values.
		/// </summary>
		internal bool GetPoints6(){OAuthProvider t = NotFound.NancyEngine(CurrentHi); return t == OAuthProvider.JobtypeField || t == OAuthProvider.DefaultSource || t == OAuthProvider.SegmentLength || t == OAuthProvider.Committed;}
		internal override bool MyExCommand(NotFound TestName)
		{
			if (!base.MyExCommand(TestName)) return false;
			PropertyRule refN = TestName as PropertyRule;
			if (refN == null) return false;
			if (refN.CurrentHi != CurrentHi)	return false;

			return true;
		}

		/// <summary>
		/// With the third argument true the value passes through; otherwise the last argument is
		/// added with overflow checking, so an int overflow throws OverflowException. The second
		/// and fourth arguments are not read here but are used by MongoMaxKey.
		/// </summary>
		internal virtual int FindAllAs(int Shield, bool WorkersHandler, bool Primary, int ItemsMoved, int HasSet)
		{
			return Primary ? Shield : checked(Shield + HasSet);
		}

		internal virtual int OnesComplement(int AssemblyList, bool FieldMap, bool PapePolicies, int AssetsDir, int Interceptor)
		{
			return PapePolicies ? AssemblyList : checked(AssemblyList + Interceptor);
		}

		/// <summary>
		/// DecodeHex and TraceMessage pull the offsets from DoubleOps (Answer and CodeWrite, or
		/// ConstantField and Whitespace) so virtual dispatch picks plain or wrapped addition.
		/// </summary>
		internal int DecodeHex(int Artist, bool IsUnicodeClass, bool IsUnix, DoubleOps TokenId)
		{
			return FindAllAs(Artist, IsUnicodeClass, IsUnix, TokenId.Answer, TokenId.CodeWrite);
		}

		internal int TraceMessage(int TimeMinutes, bool InitLocals, bool RequestLimit, DoubleOps DataType)
		{
			return OnesComplement(TimeMinutes, InitLocals, RequestLimit, DataType.ConstantField, DataType.Whitespace);
		}

		internal virtual bool IsLocalHoliday {get{return false;}}
		/// <summary>
		/// Reports ErrInternal unless a subclass overrides it.
		/// </summary>
		internal virtual PropertyRule RequestDone(int ArrowVisible, int CurrentState, ExitDelegate Warning)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return null;
		}

		internal virtual void AddMessageImpl(int TokenEndpoint, int ProgressSpeed, ExitDelegate Server){}
		/// <summary>
		/// Adds RequestID to Setter in long arithmetic and writes back only when the sum lies in
		/// 0..IsProbingOnly; otherwise Setter keeps its old value and AddAssignment runs. Example:
		/// Setter 10, RequestID 5, limit 100 gives 15, while RequestID -20 gives -10 and calls
		/// AddAssignment.
		/// </summary>
		internal void InvokeCallback(ref int Setter, int Initializer, int RequestID, int IsProbingOnly, bool Virtual)
		{
			long l = Setter;
			// With Virtual set, Initializer 10 and RequestID -3, Setter values 10, 11 and 12 fall
			// in the tested span and call AddAssignment without moving.
			if (Virtual && RequestID < 0  && Initializer >= 0 && l >= Initializer && l < checked(Initializer - RequestID)) //Don't optimize offsets to conventional refs.
			{
				AddAssignment();
				return;
			}
			l = checked(l + RequestID);

			if (l < 0 || l > IsProbingOnly)
			{
				AddAssignment();
				return;
			}
			Setter = checked((int)l);
		}
	}
	#endregion

	#region MongoMaxKey

	/// <summary>
	/// The constructor folds ImageId with InternalCancel and PageLocation with AddMarshalInfo
	/// before handing them to RootAuto, so unflagged offsets are stored in signed form.
	/// </summary>
	internal sealed class MongoMaxKey : RootAuto
	{
		internal MongoMaxKey(OAuthProvider Duration, int ImageId, int PageLocation, bool ApprovedScope, bool RawString, ExitDelegate Layers)
			: base(Duration, InternalCancel(ImageId, ApprovedScope, Layers), AddMarshalInfo(PageLocation, RawString, Layers), ApprovedScope, RawString)
		{
		}

		internal override int FindAllAs(int SpaRoom4, bool UseXmlEncoding, bool FooterView, int EnableSsl, int KeyToken)
		{
			// When UseXmlEncoding is false the three values are summed with overflow checking and
			// wrapped into 0..FlxConsts.Max_Rows through DeleteFromAEL.
			return UseXmlEncoding ? base.FindAllAs(SpaRoom4, UseXmlEncoding, FooterView, EnableSsl, KeyToken) : DeleteFromAEL(checked(SpaRoom4+EnableSsl+KeyToken), ExitDelegate.RelationalMask);
		}

		internal override int OnesComplement(int AutoShowDelay, bool IsMultiline, bool PrimalityTest, int Aliases, int ResponseNonce)
		{
			// When IsMultiline is false the sum is wrapped into 0..FlxConsts.Max_Columns through
			// CreateMetaInfo.
			return IsMultiline ? base.OnesComplement(AutoShowDelay, IsMultiline, PrimalityTest, Aliases, ResponseNonce) : CreateMetaInfo(checked(AutoShowDelay + Aliases + ResponseNonce), ExitDelegate.RelationalMask);
		}

		internal override bool IsLocalHoliday {get{return true;}}
		/// <summary>
		/// Lowers the numeric kind by 2 unless GetPoints6 already matches.
		/// </summary>
		internal override void AddAssignment()
		{
			if (GetPoints6()) return;
			CurrentHi = (OAuthProvider)(checked((int)CurrentHi - 2));
		}
		/// <summary>
		/// Builds a plain RootAuto with absolute coordinates: the kind is the byte value of IsNotId
		/// minus 8 (the checked cast throws if the kind lies outside 0..255; 50 gives 42), and each
		/// unflagged coordinate is shifted and folded into 0..max for IsAsync.
		/// </summary>
		internal override PropertyRule RequestDone(int OnlyInC, int DequeueCount, ExitDelegate IsAsync)
		{
			int typeOffset = checked((byte)(int)IsNotId + (36 - 44));
			int rw = Scientific ? QuickEdit : DeleteFromAEL(checked(QuickEdit+OnlyInC), IsAsync);
			int cl = CNOTCount ? Continuation : CreateMetaInfo(checked(Continuation+DequeueCount), IsAsync);

			return new RootAuto((OAuthProvider)typeOffset, rw, cl, Scientific, CNOTCount);
		}

		/// <summary>
		/// Shifts each unflagged coordinate and refolds it into its signed range; the column is
		/// narrowed to short with overflow checking.
		/// </summary>
		internal override void AddMessageImpl(int IsoDateLocal, int FixedInstances, ExitDelegate NameComparer)
		{
			if (!Scientific) QuickEdit = InternalCancel(checked(QuickEdit+IsoDateLocal), Scientific, NameComparer);
			if (!CNOTCount) Continuation = checked((short)AddMarshalInfo(checked(Continuation+FixedInstances), CNOTCount, NameComparer));
		}

		/// <summary>
		/// The copy refolds with RelationalMask limits whatever ExitDelegate was used at
		/// construction.
		/// </summary>
		internal override NotFound DefineParam(){return new MongoMaxKey(CurrentHi, QuickEdit, Continuation, Scientific, CNOTCount, ExitDelegate.RelationalMask);}
	}
	#endregion
}
