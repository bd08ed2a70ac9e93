/*
 * Groups several optional chart parts, including a BoxedDateTime holding series and label entries,
 * along with flags and a MemberRefProps. DispatchRead builds a copy in which each non-null part is
 * copied through its own copy method. VerifyAccess is the single traversal: it hands every
 * reachable PosDouble to one callback and every TypeRankPair series to another. Most other methods
 * wrap one operation into such a pair of anonymous delegates, so all of them reach the same items
 * in the same order. OnPause uses the same traversal to report whether any visited item answers
 * true.
 */
using System;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class RegularTimeout
	{
		internal ToDoSkill WindowsNT;
		internal bool? QuickEdit;
		internal CSharpLanguage AllVisualLines;
		internal JsonFormatter ReExecuteJob;
		internal MainProgram ModifierRole;
		internal MainProgram XamlControl;
		internal MainProgram InvalidMillis;
		internal BoxedDateTime AllowContinue;
		internal ListingContext BoolObj;
		internal bool Unsolicited;
		internal TPlotEmptyCells Visited;
		internal bool? BinderTarget;
		public MemberRefProps TheHttpContext;


		/// <summary>
		/// Nullable flags, Unsolicited and Visited are assigned directly. MemberRefProps goes
		/// through MaybeClrType, as in the other copy methods.
		/// </summary>
		internal RegularTimeout DispatchRead(MessageSender LastMember)
		{
			RegularTimeout Result = new RegularTimeout();
			if (WindowsNT != null) Result.WindowsNT = WindowsNT.FindName();
			Result.QuickEdit = QuickEdit;
			if (AllVisualLines != null) Result.AllVisualLines = AllVisualLines.DataConsumer();
			if (ReExecuteJob != null) Result.ReExecuteJob = ReExecuteJob.BeginChange();
			if (ModifierRole != null) Result.ModifierRole = ModifierRole.HttpsRequest();
			if (XamlControl != null) Result.XamlControl = XamlControl.HttpsRequest();
			if (InvalidMillis != null) Result.InvalidMillis = InvalidMillis.HttpsRequest();
			if (AllowContinue != null) Result.AllowContinue = AllowContinue.ShiftLeftTest();
			if (BoolObj != null) Result.BoolObj = BoolObj.StoreValue();
			Result.Unsolicited = Unsolicited;
			Result.Visited = Visited;
			Result.BinderTarget = BinderTarget;
			Result.TheHttpContext = MemberRefProps.MaybeClrType(TheHttpContext);
			return Result;
		}

		internal void TestMinusOne(TXlsxValueAxis PostProperty)
		{
			MemberRefProps.SendChange(ref TheHttpContext, PostProperty);
		}

		/// <summary>
		/// Visit order is WindowsNT.Signed first, then every series of AllowContinue. Then, for
		/// each label entry, its Stencil.Signed followed by its TestAppend result. Null links at
		/// any level are skipped.
		/// </summary>
		internal void VerifyAccess(Action<PosDouble> IsNotId, Action<TypeRankPair> IsGroupJoin)
		{
			if (WindowsNT != null && WindowsNT.Signed != null) IsNotId(WindowsNT.Signed);
			if (AllowContinue != null)
			{
				for (int i = 0; i < AllowContinue.Arrays.Count; i++)
				{
					IsGroupJoin(AllowContinue.Arrays[i]);
				}
				for (int i = 0; i < AllowContinue.IsOriginalFile.Count; i++)
				{
					if (AllowContinue.IsOriginalFile[i].Stencil != null && AllowContinue.IsOriginalFile[i].Stencil.Signed != null) IsNotId(AllowContinue.IsOriginalFile[i].Stencil.Signed);
					PosDouble text = AllowContinue.IsOriginalFile[i].TestAppend();
					if (text != null)
						IsNotId(text);
				}
			}
		}

		internal void FromOrdinal()
		{
			VerifyAccess(delegate (PosDouble TraceOutput)
			{
				TraceOutput.AppendAction();
			},
				delegate (TypeRankPair CornerRadius)
				{
					CornerRadius.SelectOverload();
				});
		}

		internal void TestColumns(int PreviewLink, int EndTag, MessageSender IsAvailable)
		{
			VerifyAccess(delegate (PosDouble PreviousPage)
			{
				PreviousPage.GetStackTrace(PreviewLink, EndTag, IsAvailable);
			},
				delegate (TypeRankPair IssuedUtc)
				{
					IssuedUtc.CreateBaseName(PreviewLink, EndTag, IsAvailable);
				});
		}

		internal void GetRelease(MessageSender RawImage)
		{
			VerifyAccess(delegate (PosDouble CaseToken)
			{
				CaseToken.GetArguments(RawImage);
			},
				delegate (TypeRankPair PropInt)
				{
					PropInt.WindowsToIana(RawImage);
				});
		}

		internal void IllegalAsync(TXlsCellRange Mapped, int Neighborhood, int ObjectIdType, MessageSender HomePath)
		{
			VerifyAccess(delegate (PosDouble ComboBox)
			{
				ComboBox.CSharpName(Mapped, Neighborhood, ObjectIdType, HomePath);
			},
				delegate (TypeRankPair AllAfter)
				{
					AllAfter.SetMaxCount(Mapped, Neighborhood, ObjectIdType, HomePath);
				});
		}

		internal void OnActionRedone(TXlsCellRange MoveLayerUp, int IsBsonDateTime, int TypeParsers, MessageSender Following)
		{
			VerifyAccess(delegate (PosDouble Deletions)
			{
				Deletions.DoSquare(MoveLayerUp, IsBsonDateTime, TypeParsers, Following);
			},
				delegate (TypeRankPair ToolItem)
				{
					ToolItem.IsMissingType(MoveLayerUp, IsBsonDateTime, TypeParsers, Following);
				});
		}

		internal void TestPushTwice(string ReadBufferFull, string NumberToLimit)
		{
			VerifyAccess(delegate (PosDouble Finalize)
			{
				Finalize.MakeTypedRef(ReadBufferFull, NumberToLimit);
			},
				delegate (TypeRankPair SubName)
				{
					SubName.LoadReferences(ReadBufferFull, NumberToLimit);
				});
		}

		/// <summary>
		/// The anonymous methods capture Local_Result and set it to true. Unlike
		/// DoublePoint.PhaseOne, the traversal does not stop early, so every item is still visited.
		/// </summary>
		internal bool OnPause()
		{
			bool Local_Result = false;
			VerifyAccess(delegate (PosDouble IsEventBus)
			{
				if (IsEventBus.ReadAllTags()) Local_Result = true;
			},
				delegate (TypeRankPair Relatives)
				{
					if (Relatives.Present()) Local_Result = true;
				});
			return Local_Result;
		}

	}
}
