/*
 * Matches rows of CloseFn rules. Present and TestInitialize share Interrupt to pick a row, try
 * that row's rules in order, and pass the first match's ArrayWrapper list to StaticCall or Release
 * from DataReportBase. The three OptsHelper fields are optional value mappers handed to every
 * rule. SnPdata decides whether the rules use them.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class FubuOwinHost : DataReportBase
	{
		#region Private Variables
		private OptsHelper TestFileInput;
		private OptsHelper ZoomIn;
		private OptsHelper KeyboardId;
		private readonly bool SnPdata;
		/// <summary>
		/// Built in three steps: NotifyExited sizes the rows, WhenPaused sizes one row, and
		/// ConvertToShort fills one cell.
		/// </summary>
		private CloseFn[][] Direction;
		#endregion

		public FubuOwinHost(bool IsEmbeded)
		{
			SnPdata = IsEmbeded;
		}

		#region Public Methods
		internal void RemoveItemRec(OptsHelper Latitude)
		{
			TestFileInput = Latitude;
		}

		internal void OnInlineField(OptsHelper RotatorParent)
		{
			ZoomIn = RotatorParent;
		}

		internal void OnContinue(OptsHelper AutoShowDelay)
		{
			KeyboardId = AutoShowDelay;
		}

		internal void NotifyExited(int GuidProperty)
		{
			Direction = new CloseFn[GuidProperty][];
		}

		internal void WhenPaused(int CapturedScopes, int TestString)
		{
			Direction[CapturedScopes] = new CloseFn[TestString];
		}

		/// <summary>
		/// The four arrays are stored by reference inside a new CloseFn. Either lookbehind or
		/// lookahead may be null, and CreateForLine then skips that side.
		/// </summary>
		internal void ConvertToShort(int BodyHandler, int Tracking, ushort[] WhereKeyword, ushort[] ScheduledAt, ushort[] PropertyKeys, ArrayWrapper[] MTA2STA)
		{
			Direction[BodyHandler][Tracking] = new CloseFn();
			Direction[BodyHandler][Tracking].WindowsDash = WhereKeyword;
			Direction[BodyHandler][Tracking].ClusterSizeEnv = ScheduledAt;
			Direction[BodyHandler][Tracking].NElectrons = PropertyKeys;
			Direction[BodyHandler][Tracking].UnaryAddress = MTA2STA;
		}

		#endregion

		#region Object Methods
		public override bool Present(ZoomTool PreviousLevel, PartialFilter IsFixed, int AddDupTask, NewLineFinder Timestamp, ushort PersistNull)
		{
			int NeedForculo;
			if (!Interrupt(PreviousLevel, out NeedForculo)) return false;
			CloseFn[] _currRule = Direction[NeedForculo];
			for (int i = 0; i < _currRule.Length; i++)
			{
				// The match starts at position 1 because position 0 was already checked by
				// Interrupt. UsedCount returns the span the rule covered.
				if (_currRule[i].CreateForLine(PreviousLevel, 1, TestFileInput, ZoomIn, KeyboardId, SnPdata, Timestamp, PersistNull, out int UsedCount))
				{
					// StaticCall throws once the nesting depth AddDupTask passes 100, and it
					// passes AddDupTask + 1 to the nested calls.
					StaticCall(_currRule[i].UnaryAddress, PreviousLevel, IsFixed, AddDupTask, UsedCount, Timestamp);
					return true;
				}
			}
			return false;
		}

		public override bool TestInitialize(ZoomTool MemberFinder, PartialFilter SecureTcpPort, int TypeCharacter, int[] Booking, int IsPaused, NewLineFinder InterestedIn, ushort PreviousLine)
		{
			int CanvasWidth;
			if (!Interrupt(MemberFinder, out CanvasWidth)) return false;
			CloseFn[] _currRule = Direction[CanvasWidth];
			for (int i = 0; i < _currRule.Length; i++)
			{
				if (_currRule[i].CreateForLine(MemberFinder, 1, TestFileInput, ZoomIn, KeyboardId, SnPdata, InterestedIn, PreviousLine, out int ConnectCount))
				{
					// Same as Present, but it calls Release, which also passes Booking and
					// IsPaused down and finishes with GetSetter(ConnectCount).
					Release(_currRule[i].UnaryAddress, MemberFinder, SecureTcpPort, TypeCharacter, ConnectCount, Booking, IsPaused, InterestedIn);
					return true;
				}
			}
			return false;
		}

		#endregion

		/// <summary>
		/// The item at position 0 must first be found by GroupName. If ZoomIn is set, its Replace1
		/// value replaces the found index as the row. For ExtentDetails, Replace1 gives 0 when the
		/// value is outside its range.
		/// </summary>
		private bool Interrupt(ZoomTool IdentityInsert, out int RunProjections)
		{
			RunProjections = GroupName.EvenPow(IdentityInsert.WriteDateTime(0));
			if (RunProjections < 0) return false;
			if (ZoomIn != null) RunProjections = ZoomIn.Replace1(IdentityInsert.WriteDateTime(0));
			if (RunProjections < 0 || RunProjections >= Direction.Length) return false;
			return true;
		}
	}
}
