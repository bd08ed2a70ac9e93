/*
 * Wraps a MailTarget drawing target and mirrors coordinates inside the FlowBox rectangle before
 * forwarding fills, lines, polygons and images to it. Each drawing call takes a pair of UserCast
 * objects, and the first one that claims an axis decides whether that axis is flipped. NativeColor
 * decides which axis an object claims: horizontal when set, vertical when not. SdkVersion turns
 * the flip on. The mirroring helpers return the new start of a span, so callers pass a coordinate
 * plus a width or height, or zero for a single point.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal sealed class TraceModule
	{
        #region Tokens
        internal readonly MailTarget GoodXri;
        internal TUIRectangle FlowBox;
        internal TUIRectangle Minimum;
        internal TUIRectangle GetModules;
        private readonly double CharMap;
        #endregion

        #region Constructors
        internal TraceModule(MailTarget OwnerName, TUIRectangle SystemTitle, TUIRectangle ParentId, TUIRectangle CustomKeys, double Goodbye)
        {
            GoodXri = OwnerName;
            FlowBox = SystemTitle;
            Minimum = ParentId;
            GetModules = CustomKeys;
            CharMap = Goodbye;
        }
        #endregion

        #region Functions

        internal TUISize SetStrictMode(HomeView InsertColumns, TUIFont SyncingFolder, SourceFoo LearnMoreLink)
        {
            return GoodXri.SmartFormat(InsertColumns, SyncingFolder, LearnMoreLink);
        }

        #region Affine Transforms
        /// <summary>
        /// Claims the horizontal axis when the object is non-null and NativeColor is set, returning
        /// true even with SdkVersion off so the caller stops looking. Mirroring maps the span [x,
        /// x+w] inside FlowBox: with Left 10, Right 110, x 20 and w 30 the new start is
        /// 10+110-20-30 = 70, so the span becomes [70, 100].
        /// </summary>
        internal bool ProcessItems(UserCast ArgTypes, ref double InterestedIn, double SubString)
		{
			if (ArgTypes != null && ArgTypes.NativeColor)
			{
				if (ArgTypes.SdkVersion) InterestedIn = FlowBox.Left + FlowBox.Right - InterestedIn - SubString;
				return true;
			}
			return false;
		}

		internal double DidTagsChange(UserCast EndColor, UserCast ToFormat, double MoveTimeSpan, double DebugModule)
		{
			// The second object is consulted only when the first did not claim the axis, so the
			// first takes precedence even when it leaves the value unflipped.
			if (!ProcessItems(EndColor, ref MoveTimeSpan, DebugModule)) ProcessItems(ToFormat, ref MoveTimeSpan, DebugModule);
			return MoveTimeSpan;
		}

		/// <summary>
		/// Vertical counterpart of ProcessItems: claims the axis for non-null objects whose
		/// NativeColor is false and mirrors against FlowBox Top and Bottom.
		/// </summary>
		internal bool CStyleComment(UserCast CounterHelp, ref double ToStringHelper, double SubMissing)
		{
			if (CounterHelp != null && !CounterHelp.NativeColor)
			{
				if (CounterHelp.SdkVersion) ToStringHelper = FlowBox.Top + FlowBox.Bottom - ToStringHelper - SubMissing;
				return true;
			}
			return false;
		}

		internal double JsonInputIs(UserCast AskForAttendee, UserCast ByteCount, double PrimaryColor, double ParseUseMaster)
		{
			if (!CStyleComment(AskForAttendee, ref PrimaryColor, ParseUseMaster)) CStyleComment(ByteCount, ref PrimaryColor, ParseUseMaster);
			return PrimaryColor;
		}

		internal double ItemQuestion1(UserCast OptionalList, UserCast TargetElement, double TokenAccessKey, bool ImageName)
		{
			// A zero extent treats the value as a point, so it is reflected about the centre of
			// FlowBox on the chosen axis.
			if (ImageName) return DidTagsChange(OptionalList, TargetElement, TokenAccessKey, 0);
			else return JsonInputIs(OptionalList, TargetElement, TokenAccessKey, 0);
		}

		/// <summary>
		/// Width and height are passed as extents, so the whole rectangle lands on the mirrored
		/// side instead of only its corner.
		/// </summary>
		internal void IsTask(UserCast UpdateObject, UserCast AllEvents1, ref TUIRectangle TheString1)
		{
			TheString1.X = DidTagsChange(UpdateObject, AllEvents1, TheString1.Left, TheString1.Width);
			TheString1.Y = JsonInputIs(UpdateObject, AllEvents1, TheString1.Top, TheString1.Height);
		}

		internal void GetInnermost(UserCast ReflectionName, UserCast IsMasterResult, ref TUIRectangle CloseOutput, ref double[] CheckSum, ref double[] LogUsername, OffOnConverter CompareToValue, double ModelResult, double Verifier)
		{
			// OldY is kept so the vertical change of the rectangle can be applied to LogUsername
			// as a plain offset rather than a reflection.
			double OldY = CloseOutput.Y;
			CloseOutput.Y = JsonInputIs(ReflectionName, IsMasterResult, CloseOutput.Y, CloseOutput.Height);
			if (LogUsername != null)
			{
				for (int i = 0; i < LogUsername.Length; i++)
				{
					LogUsername[i] += CloseOutput.Y - OldY;
				}
			}
			if (CheckSum != null)
			{
				// Each CheckSum entry is mirrored horizontally as a span whose width comes from
				// the matching CompareToValue entry, so CompareToValue must have at least as many
				// entries as CheckSum.
				for (int i = 0; i < CheckSum.Length; i++)
				{
					CheckSum[i] = DidTagsChange(ReflectionName, IsMasterResult, CheckSum[i], CompareToValue[i].CurrentMembers * Verifier - CompareToValue[i].SelectNone * ModelResult);
				}
			}
			CloseOutput.X = DidTagsChange(ReflectionName, IsMasterResult, CloseOutput.X, CloseOutput.Width);
		}

		#endregion

		internal void AddCompilation(UserCast IsConditional, UserCast BodyOnly, TUIBrush ListItemValue, TUIRectangle BaseMarkTask)
		{
			GoodXri.IDString(ListItemValue, DidTagsChange(IsConditional, BodyOnly, BaseMarkTask.Left, BaseMarkTask.Width), JsonInputIs(IsConditional, BodyOnly, BaseMarkTask.Top, BaseMarkTask.Height), BaseMarkTask.Width, BaseMarkTask.Height);
		}

		internal void OnModulesAdded(UserCast DropDatabase, UserCast Birthday, TUIBrush BaseUri, double NewListName, double PrefixString, double NextInChain, double ReadWriteProp)
		{
			GoodXri.IDString(BaseUri, DidTagsChange(DropDatabase, Birthday, NewListName, NextInChain), JsonInputIs(DropDatabase, Birthday, PrefixString, ReadWriteProp), NextInChain, ReadWriteProp);
		}

		internal void ToSnakeCase(UserCast AllDay, UserCast BirthdayDate, TUIPen Expired, TUIBrush Viewport, double DownVotes, double IsSorted, double Protection, double CurrentFrame)
		{
			GoodXri.CheckFindArgs(Expired, Viewport, DidTagsChange(AllDay, BirthdayDate, DownVotes, Protection), JsonInputIs(AllDay, BirthdayDate, IsSorted, CurrentFrame), Protection, CurrentFrame);
		}

		internal void FakeMessages(UserCast WriteConcern, UserCast Gearboxratios, TUIImage IsLarge, double IsBuffering, double LastContact, double Balance, double UnsavedValue)
		{
			if (IsLarge == null) return;
			// Draws the whole image, from (0,0) to its own size, into the mirrored destination
			// rectangle; a null image draws nothing.
			GoodXri.TestAlias(IsLarge, new TUIRectangle(DidTagsChange(WriteConcern, Gearboxratios, IsBuffering, Balance), JsonInputIs(WriteConcern, Gearboxratios, LastContact, UnsavedValue), Balance, UnsavedValue), new TUIRectangle(0, 0, IsLarge.Width, IsLarge.Height), -1, 0, 65536, 0, TUIColor.Empty, null, null);
		}

		internal void StartListener(UserCast WideSpaceWidth, UserCast ForwardEmails, TUIPen ExceptionType, double TokenPosition, double IsRequired, double OtherId, double ConnectionType)
		{
			// Both end points are mirrored independently as zero-size points.
			GoodXri.Positive(ExceptionType, DidTagsChange(WideSpaceWidth, ForwardEmails, TokenPosition, 0), JsonInputIs(WideSpaceWidth, ForwardEmails, IsRequired, 0), DidTagsChange(WideSpaceWidth, ForwardEmails, OtherId, 0), JsonInputIs(WideSpaceWidth, ForwardEmails, ConnectionType, 0));
		}

		internal void EqualsAny(UserCast IsDebuggable, UserCast UserValidator, TUIPen RoleName, TPointF[] SchedName)
        {
			// The caller's array is passed on as is unless an object has SdkVersion set; then a
			// mirrored copy is built, so the input array is not modified. SchedName must be
			// non-null when a copy is made.
			TPointF[] ConsumerKey = SchedName;
			if ((IsDebuggable != null && IsDebuggable.SdkVersion) || (UserValidator != null && UserValidator.SdkVersion))
			{
				ConsumerKey = new TPointF[SchedName.Length];
				for (int i = 0; i < SchedName.Length; i++)
				{
					ConsumerKey[i] = new TPointF(DidTagsChange(IsDebuggable, UserValidator, SchedName[i].X, 0), JsonInputIs(IsDebuggable, UserValidator, SchedName[i].Y, 0));
				}
			}
			GoodXri.TestFileExists(RoleName, ConsumerKey);
		}

		internal void GetSetting3(UserCast AssignmentsId, UserCast ReverseOrder, TUIPen Value1, TUIBrush Deletejob, TPointF[] LastEvent, bool TokenSecret)
		{
            // Same copy-then-mirror rule as EqualsAny, before the points go to GoodXri with both a
            // pen and a brush.
            TPointF[] ConsumerKey = LastEvent;
			if ((AssignmentsId != null && AssignmentsId.SdkVersion) || (ReverseOrder != null && ReverseOrder.SdkVersion))
			{
				ConsumerKey = new TPointF[LastEvent.Length];
				for (int i = 0; i < LastEvent.Length; i++)
				{
					ConsumerKey[i] = new TPointF(DidTagsChange(AssignmentsId, ReverseOrder, LastEvent[i].X, 0), JsonInputIs(AssignmentsId, ReverseOrder, LastEvent[i].Y, 0));
				}
			}
			GoodXri.TestRawValues(Value1, Deletejob, ConsumerKey, TokenSecret);
		}

		internal void StartOf(UserCast FieldCount, UserCast IndentBlocks, TUIPen AutoCreate, TUIBrush RunProjections, TPointF[] AsLocalTime)
		{
            // Same copy-then-mirror rule as EqualsAny.
            TPointF[] ConsumerKey = AsLocalTime;
            if ((FieldCount != null && FieldCount.SdkVersion) || (IndentBlocks != null && IndentBlocks.SdkVersion))
			{
				ConsumerKey = new TPointF[AsLocalTime.Length];
				for (int i = 0; i < AsLocalTime.Length; i++)
				{
					ConsumerKey[i] = new TPointF(DidTagsChange(FieldCount, IndentBlocks, AsLocalTime[i].X, 0), JsonInputIs(FieldCount, IndentBlocks, AsLocalTime[i].Y, 0));
				}
			}
			GoodXri.BadRequest(AutoCreate, RunProjections, ConsumerKey);
		}

		#region Hollow Methods
		/// <summary>
		/// Forwards straight to GoodXri with no coordinate handling.
		/// </summary>
		public void PushNS()
		{
			GoodXri.PutContentType();
		}

		public void AssignSeats()
		{
			GoodXri.IsDeleted();
		}
		#endregion Hollow Methods

		#endregion
	}
}
