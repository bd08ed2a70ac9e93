/*
 * Keeps a collection of entries (Confirmed) together with a parallel list of numbers
 * (AcceptHeader) and a running maximum (NotExtended), and informs Steps whenever an entry is added
 * or removed. The number list counts only while its count equals Confirmed.AbsolutePath.
 * BreakWords clears it as soon as the two disagree, and the size and write methods then produce
 * nothing. Numbers come in bulk from TestFrozenCopy or one by one from GetPathForNode, grow on
 * insert and shrink on delete.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Drawing;

namespace FlexCel.XlsAdapter
{
	internal class SecretCache
	{
		private OneExtension YubicoBox;
		#region Inherited

		private readonly ListComparer Steps;
		private readonly OddballService Confirmed;
		internal  OddballService AddingSnapshot { get { return  Confirmed ;}}
		private readonly FlexCel.Core.ListWrapper AcceptHeader;
		private uint NotExtended;
		#endregion

		internal SecretCache ()
		{
			Steps = new ListComparer ();
			Confirmed = new OddballService ();

			AcceptHeader = new Core.ListWrapper ();

			NotExtended = 0;
		}

		internal void PreCompute (CommitsSample EventDate)
		{
			// Steps sees the count as it stands before EventDate is passed to Confirmed.
			Steps.SchemaChanged ( null, 0, EventDate.ViewType, Confirmed.AbsolutePath);

			Confirmed.GdkColorAlpha (EventDate);
		}

		internal void BeginMethod (PragmaCmd VisualLineMode, OutlineData MaximumLength)
		{
			Confirmed.GetFragment (VisualLineMode, MaximumLength, 0);
		}

		internal void AddObject(MatcherHelpers IsModifiable, AFnImpl ExcludedDates)
		{
			Confirmed.TraverseChunk(IsModifiable, 0, ExcludedDates);
		}

		internal void IsSkip (PragmaCmd MyLookup, OutlineData ResultPath, int DuplicateLayer)
		{
			// Valid indexes run from 0 to AbsolutePath - 1; anything else reports
			// ErrInvalidSheetNo with those bounds.
			if (DuplicateLayer >= Confirmed.AbsolutePath || DuplicateLayer < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, DuplicateLayer, 0, Confirmed.AbsolutePath - 1);

			Confirmed [DuplicateLayer].ReadDigit (MyLookup, ResultPath, 0);
		}

		internal long GetCharAt ()
		{
			return Confirmed.TotalTime;
		}

		internal long GetNextWidth (int DateTimeValue)
		{
			if (DateTimeValue >= Confirmed.AbsolutePath || DateTimeValue < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, DateTimeValue, 0, Confirmed.AbsolutePath - 1);

			return Confirmed [DateTimeValue].TestIn ();
		}

		internal void ShowWidget (int WriteSymbols, int ConstructorMap, string IsAutoLayout)
		{
			BreakWords ();

			// A number is kept for the new entry only when the list is already in use, and the new
			// number is one past the previous maximum. If the list passes 4112 items or the
			// maximum passes 65534, the list is dropped and counting restarts at 0.
			if (AcceptHeader.Count > 0)
			{
				NotExtended ++;
				AcceptHeader.Insert (WriteSymbols, NotExtended);
				if (AcceptHeader.Count > 4112 || NotExtended > 65534)
				{
					AcceptHeader.Clear ();
					NotExtended = 0;
				}
			}

			// Steps builds the source string before the entry is inserted at WriteSymbols.
			string Src = Steps.MakeRequest (Confirmed, WriteSymbols, IsAutoLayout, WriteSymbols);

			Confirmed.NewPartition (WriteSymbols, new CommitsSample (0, ConstructorMap, Src));
		}

		internal void ClearChanges (int Rectangle)
		{
			BreakWords ();

			if (AcceptHeader.Count > 0)
			{
				AcceptHeader.RemoveAt(Rectangle);
			}

			// Steps reads the validators of the entry at Rectangle before DoParse runs on that
			// index.
			Steps.ValidateArray (Confirmed.GetValidators(Rectangle), Confirmed, Rectangle);

			Confirmed.DoParse (Rectangle);

		}

		internal ListComparer NoElement{ get { return Steps;}}

		internal void GetSetMethod(Assumes CompleteCalled)
		{
			OneExtension.SetLineLength(ref YubicoBox, CompleteCalled);
		}


	#region Unsupported External Links
		private void BreakWords ()
		{
			// AddingSnapshot returns Confirmed, so this compares the list with the current entry
			// count.
			if (AcceptHeader.Count != AddingSnapshot.AbsolutePath)
				AcceptHeader.Clear ();
		}


		internal void TestFrozenCopy (Service2 CanBeSet)
		{
			NotExtended = 0;
			// Reads values at every second offset. A zero value clears the list, resets the
			// maximum and stops. Otherwise each value is appended and the largest is kept in
			// NotExtended.
			for (int i = 0; i < CanBeSet.GroupName.Length; i+= 2)
			{
				uint l = (uint) FlexCel.Core.MetroImage.GenerateHmac (CanBeSet.GroupName, i);

				if (l <= 0)
				{
					NotExtended = 0;
					AcceptHeader.Clear ();
					return;
				}

				AcceptHeader.Add (l);

				if (l > NotExtended)
					NotExtended = l;
			}
		}

		internal void GetPathForNode (uint DataWorkQ)
		{
			AcceptHeader.Add (DataWorkQ);
			if (DataWorkQ > NotExtended)
				NotExtended = DataWorkQ;

		}

		internal long CreateContract ()
		{
			BreakWords ();

			if (AcceptHeader.Count > 4112 || AcceptHeader.Count != Confirmed.AbsolutePath)
				return 0;

			// With 3 numbers this gives 4 + 6 = 10, while an oversized or mismatched list gives 0.
			return 4 + 2 * AcceptHeader.Count;
		}

		internal int FindUsesLimit (int CurLength)
		{
			BreakWords ();

			// An index past the end of the list gets index + 1, so index 0 on an empty list yields
			// 1.
			if (CurLength >= AcceptHeader.Count)
				return CurLength + 1;

			return (int) AcceptHeader [CurLength];
		}

		internal void JumpLine2 (PragmaCmd FaultedMessage)
		{
			BreakWords ();
			if (AcceptHeader.Count > 4112 || AcceptHeader.Count != Confirmed.AbsolutePath)
				return;

			// SplitName receives 317 and twice the count, the same 2 * Count that CreateContract
			// adds to 4, and each number then follows as a ushort.
			FaultedMessage.SplitName (317, (ushort) (2 * AcceptHeader.Count));
			for (int i = 0; i < AcceptHeader.Count; i++)
				FaultedMessage.DecodeRot13 ((ushort) AcceptHeader [i]);
		}

#endregion
	}
}
