/*
 * Holds a list of formats together with a dictionary from each format to a position of an equal
 * one, so lookups need no scan. The insert and remove hooks, Increment and SetFieldProps shift or
 * repoint those positions whenever items move or change. Edits to an item run through
 * SetFieldProps so its entry follows. The class also merges formats from another list and marks
 * which slots are used. SkipAndTake writes this list together with a second one, and ValidateTypes
 * computes the matching size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TheConstructor: ChildPrivate<EnumSpec>
	{
		/// <summary>
		/// With duplicate formats only one of their positions is stored.
		/// </summary>
		private readonly CV_methodprop Conversions;

		internal TheConstructor()
			: base()
		{
			Conversions = new CV_methodprop();
		}

		internal override void DeleteBranch(EnumSpec HttpConflict, int Counter9)
		{
			base.DeleteBranch(HttpConflict, Counter9);
			// Inserting before the end moves later items up, so their stored positions grow by
			// one. An append shifts nothing.
			if (Counter9 < Changing - 1) Increment(Counter9, 1);
			Conversions.Remove(HttpConflict);
			Conversions[HttpConflict] = Counter9;
		}

		internal override void GetRedirect(EnumSpec DoIndent, int Manufacture)
		{
			base.GetRedirect(DoIndent, Manufacture);

			#region Update Conversions

			if (Conversions.Count == 0) return;
			EnumSpec f = DoIndent;

			// Items after the removed slot move down: removing at 3 from {A:2, B:5} keeps A at 2
			// and turns B into 4.
			if (Manufacture <= Changing) Increment(Manufacture + 1, -1);

			int FormatIndex;
			if (Conversions.TryGetValue(f, out FormatIndex))
			{
				//Existing .Remove doesn't update the Conversions properly if you are deleting fonts or formats that had the same hash.
				//so we correct for that case.
				if (FormatIndex == Manufacture)
					Conversions.UnscheduleJob(f, this, Manufacture);
			}

			#endregion
		}

		private void Increment(int NullTwo, int SourceContext)
		{
			// Takes a snapshot of the keys so values can change while looping.
			foreach (EnumSpec k2 in new List<EnumSpec>(Conversions.Keys))
			{
				if (Conversions[k2] >= NullTwo)
					Conversions[k2] += SourceContext;
			}

		}


		public override void EditColor()
		{
			Conversions.Clear();
			base.EditColor();
		}

		internal bool AddContent(EnumSpec MessageCounter, out int LocationImage)
		{
			// Yields -1 and false when no equal format is known.
			if (!Conversions.TryGetValue(MessageCounter, out LocationImage))
				LocationImage = -1;
			return LocationImage >= 0;
		}

		internal void TestLengthTwo(TheConstructor EmptyContent, int IsByReference, IsNotPartial IsBase, IsNotPartial IsInternal)
		{
			for (int i = 0; i < EmptyContent.Changing; i++)
			{
				EnumSpec f = EmptyContent[i];

				#region Pending Invites
				// Zero is left as is. Other values shift by the offset and skip slot 4, so 3 with
				// offset 2 becomes 6.
				if (f.PendingInvite > 0)
				{
					f.PendingInvite += IsByReference;
					if (f.PendingInvite >= 4)
						f.PendingInvite++;
				}
				#endregion

				string affix;
				int PendingTypes = f.Statuses;
				// Maps the number through its string form, from the source lookup to the target
				// one.
				affix = IsInternal.Initializers.ChangeData(PendingTypes);
				f.Statuses = IsBase.Initializers.SetJSMode(affix);
				f.GetAllValues(IsInternal.ArrayProperty, IsBase.ArrayProperty, IsInternal.ResponseFlag, IsBase.ResponseFlag);

				TestMapByte(f);
			}
		}

		internal bool[] VisitSpan(int BigNumber, Keystore ReflectionName, QuitValue MaxDocuments, NotInQualifier RunProjections)
		{
			bool[] HasIndex = new bool[BigNumber];

			for (int i = Changing, h = 0; h < i; h++)
			{
				this[h].BindGetIndex(HasIndex, ReflectionName, MaxDocuments, RunProjections, null, null);
			}

			return HasIndex;
		}


		internal void PointIsVertex(int AcceptWildcard, IsNotPartial DesiredValue, IFlexCelPalette MobilePhone)
		{
			// Slots marked by any format are kept. Unmarked ones from 3 upward take the gathered
			// values in order, until those run out.
			bool[] Indexes = new bool[AcceptWildcard];
			BsonChunkPool SheetNames = new BsonChunkPool();

			for (int i = Changing, h = 0; h < i; h++)
			{
				this[h].BindGetIndex(Indexes, DesiredValue.ExplicitThis, DesiredValue.ArrayProperty, DesiredValue.ResponseFlag, SheetNames, MobilePhone);
			}

			using (IEnumerator<int> x = SheetNames.GetEnumerator())
			{
				for (int i = 3; i < AcceptWildcard; i++)
					if (!Indexes[i])
					{
						if (!x.MoveNext()) return;
						TUIColor color = TUIColor.ToMont(x.Current);

						DesiredValue.Listen(i, color);
					}
			}
		}

		internal void ForAccessToken(int Street2, EnumSpec Protection, bool Classification)
		{
			// Each match is changed through SetFieldProps so its dictionary entry follows.
			for (int i = Changing - 1; i >= 0; i--)
				if (this[i].IsEmptyChanged == Street2) SetFieldProps(i, () =>
				{
					if (Classification) this[i].IsEmptyChanged = 0; else this[i].RaiseTick(Protection);
				});
		}

		public override void GetBitmap(PlainStylizer NumPages, ProdTypeB KeystoreName, int WorkersHandler)
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
		}

		public void SkipAndTake(PlainStylizer CatchToken, ref ProdTypeB UserID, TheConstructor RemoveDevices)
		{
			OpenIdStrings.ListAllGitAcls(Changing + RemoveDevices.Changing);
			uint Crc = 0;
			// Format 0 is written first, and Crc runs through every write in order.
			this[0].GetFake(CatchToken, UserID, 0, null, ref Crc);

			var LastTypeTemplates = new int[Changing];
			UserID.DataFromFake2 = LastTypeTemplates;
			UserID.TypeStack[0] = 0;

			for (int i = 1; i < 15; i++)
			{
				string TheName;
				// i walks pairs: 1 gives (1,0), 2 gives (2,0), 3 gives (1,1), up to 14 giving
				// (2,6).
				TheName = HmacAlgorithms.GetBit((byte)(1 + (i - 1) % 2), (i - 1) / 2);

				int Position = UserID.PtMaxPosition.Scheduler.FileCopy(TheName);
				// A missing name is counted in TypeStack[0] and a placeholder is written instead.
				if (Position < 0)
				{
					UserID.TypeStack[0]++;
					EnumSpec.ReadLocals(CatchToken, ref Crc);
					continue;
				}
				this[Position].GetFake(CatchToken, UserID, 0, null, ref Crc);
				// Finding the same format for two names makes the file invalid.
				if (LastTypeTemplates[Position] != 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				// Records each format's write order, which is passed when writing the second list.
				LastTypeTemplates[Position] = i;
			}

			RemoveDevices[0].GetFake(CatchToken, UserID, 0, LastTypeTemplates, ref Crc);
			// Formats not written by name follow from order 16 on, in list order.
			int StackLevel = 16;
			int j;
			for (j = 1; j < Changing; j++)
			{
				if (LastTypeTemplates[j] != 0) continue;
				LastTypeTemplates[j] = StackLevel;
				this[j].GetFake(CatchToken, UserID, 0, null, ref Crc);
				StackLevel++;
			}


			for (j = 1; j < RemoveDevices.Changing; j++)
			{
				RemoveDevices[j].GetFake(CatchToken, UserID, 0, LastTypeTemplates, ref Crc);
			}



			// The extra record is written only when some item of either list needs it, and it
			// carries the final Crc.
			if (TestTwoNulls(UserID.PtMaxPosition) || RemoveDevices.TestTwoNulls(UserID.PtMaxPosition))
				ExpectWeak(CatchToken, UserID, RemoveDevices, Crc, LastTypeTemplates);
		}

		internal override long AddedItems
		{
			get
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
				return 0;
			}
		}

		internal long CuisinesIndian { get { return base.AddedItems; } }

		internal long ValidateTypes(IsNotPartial Verifier, TheConstructor SelectedText)
		{
			// Mirrors SkipAndTake: both base sizes, 24 per placeholder, then each item's part when
			// the extra record is written.
			long Result = base.AddedItems + SelectedText.CuisinesIndian;

			for (int i = 1; i < 15; i++)
			{
				string TheName;
				TheName = HmacAlgorithms.GetBit((byte)(1 + (i - 1) % 2), (i - 1) / 2);

				int Position = Verifier.Scheduler.FileCopy(TheName);
				if (Position < 0)
				{
					Result += 24;
				}
			}

			if (TestTwoNulls(Verifier) || SelectedText.TestTwoNulls(Verifier))
			{
				Result += 24;
				for (int i = 0; i < Changing; i++)
				{
					int ms = this[i].GetMethodInfo(Verifier);
					if (ms > 0)
						Result += ms + 4;
				}

				for (int i = 0; i < SelectedText.Changing; i++)
				{
					int ms = SelectedText[i].GetMethodInfo(Verifier);
					if (ms > 0)
						Result += ms + 4;
				}

			}
			return Result;
		}

		private bool TestTwoNulls(IsNotPartial DataTokens)
		{
			for (int i = 0; i < Changing; i++) if (this[i].ReceiveNull(DataTokens)) return true;
			return false;
		}

		private void ExpectWeak(PlainStylizer IsFixed, ProdTypeB NewRangeStart, TheConstructor CompletionText, uint BackingField, int[] HasResources)
		{
			// The count covers both lists plus the placeholders for missing names.
			ETagRequest.CheckPoint(IsFixed, Changing + CompletionText.Changing + NewRangeStart.TypeStack[0], BackingField);

			int Styles = Changing;
			// stackLevel ends as the highest order given in the first list, at least 15.
			int stackLevel = 15;
			int i;
			for (i = 0; i < Styles; i++)
			{
				this[i].IsInteger(HasResources[i], IsFixed, NewRangeStart);
				if (HasResources[i] > stackLevel) stackLevel = HasResources[i];
			}

			// Item i after this takes i plus stackLevel, so item 2 becomes 18 when the highest
			// order was 16.
			CompletionText[0].IsInteger(15, IsFixed, NewRangeStart);
			for (i = 1; i < CompletionText.Changing; i++)
			{
				CompletionText[i].IsInteger(i + stackLevel, IsFixed, NewRangeStart);
			}
		}

		internal void LogReplyError(OptionInfo RegexType, int SmartInterior, IsNotPartial ConnectTimeout)
		{
			SetFieldProps(SmartInterior, () => this[SmartInterior].OnSeatAssigned(RegexType, ConnectTimeout));
		}

		internal void SetFieldProps(int HoistedThis, Action RBracketToken)
		{
			int indexInHash;
			EnumSpec l = this[HoistedThis];
			// If the entry points at this slot, it is handed to an equal item elsewhere before
			// this one changes.
			if (Conversions.TryGetValue(l, out indexInHash))
			{
				if (indexInHash == HoistedThis)
					Conversions.UnscheduleJob(l, this, HoistedThis);
			}


			//Delete the child
			l.SetTextEffects();

			//Delete it from the father.
			RBracketToken();

			//Update index
			Conversions.Remove(l);
			// The edited item takes this slot again, replacing any entry an equal item held.
			Conversions[l] = HoistedThis;
		}

		internal void TestOkOne(IsNotPartial DialogName)
		{
			if (Changing <= 0)
			{
				// An empty list gets a standard format, so position 0 exists.
				TestMapByte(new EnumSpec(TFlxFormat.CreateStandard2007(), true, DialogName, true));
			}
		}

		internal void WithTypeName(SoftEncoder MaximumValue, IsNotPartial PropInt)
		{
			if (Changing <= 0)
			{
				TFlxFormat InitialFormat = TFlxFormat.CreateStandard2007();
				if (PropInt.ExplicitThis.Changing > 0)
					InitialFormat.Font = PropInt.ExplicitThis[0].PostOrder();
				InitialFormat.IsStyle = true; 
				TestMapByte(new EnumSpec(InitialFormat, true, PropInt, false));
			}

			string bit;
			bit = HmacAlgorithms.GetBit(0, 0);
			// Registers the slot-0 name only when it is missing.
			if (!PropInt.Scheduler.TestGeoSpatial(bit)) PropInt.Scheduler.ParseNew(bit, 0);
		}
	}
}
