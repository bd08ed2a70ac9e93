/*
 * Keeps an ImportsClause collection, a DtoBase and a list of uint values, with one list entry per
 * collection item. GetFakeUrl and RaiseClosed check an item index before forwarding to that item.
 * TryGetHeader and VisitAnyNode insert or remove the list entry at the same position as the
 * collection change, and call into NativeInt. Whenever the list count differs from the
 * collection's, CheckSecondaryWorkbookOptions empties the list. SetParameter and IanaToWindows use
 * the list only while it matches the collection and holds at most 4112 entries.
 */
using System;

namespace FlexCel.XlsAdapter
{
	#region SecondaryWorkbookOptions
	internal class SepCodSym
	{
		LeafChar InlineString;
		readonly DtoBase NativeInt;
		readonly ImportsClause WhitespaceName;
		readonly FlexCel.Core.InstanceOfExpr PtMaxTrackSize;
		uint MaxPosition;
		
		#region Properties
		internal ImportsClause SecondaryMail
		{
			get{return WhitespaceName;}
		}
		#endregion

		#region Constructors
		internal SepCodSym()
		{
			NativeInt = new DtoBase();
			WhitespaceName = new ImportsClause();
			PtMaxTrackSize = new FlexCel.Core.InstanceOfExpr();
			MaxPosition = 0;
		}
		#endregion

		#region Methods
		internal void ErrorTest(ViewController SourceVersion)
		{
			NativeInt.ImportSpan(null, 0, SourceVersion.NullOne, WhitespaceName.RestCMD);
			WhitespaceName.UpdateRules(SourceVersion);
		}
	
		internal void FindTable(MessageOpcode NSDiag, AMapEntry MsgTypeId)
		{
			WhitespaceName.Tailoff(NSDiag, MsgTypeId, 0);
		}

		internal void UseSetting(DailyCalendar OffsetLayer, AttributeBlock Platform)
		{
			WhitespaceName.ConstructType(OffsetLayer, 0, Platform);
		}

		internal void GetFakeUrl(MessageOpcode AttemptedValue, AMapEntry OmitRootObject, int NumberToLimit)
		{
			// Valid indexes run from 0 to RestCMD - 1. With RestCMD 3, an index of 3 or -1 is
			// reported through ErrInvalidSheetNo with the range 0 to 2.
			if (NumberToLimit >= WhitespaceName.RestCMD || NumberToLimit < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, NumberToLimit, 0, checked(WhitespaceName.RestCMD - 1));
			WhitespaceName[NumberToLimit].GetProfile(AttemptedValue, OmitRootObject, 0);
		}

		internal long Get2CDigit()
		{
			return WhitespaceName.HasSymbols; 
		}

		internal long RaiseClosed(int FullNameCache)
		{
			if (FullNameCache >= WhitespaceName.RestCMD || FullNameCache < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, FullNameCache, 0, checked(WhitespaceName.RestCMD - 1));
			return WhitespaceName[FullNameCache].InitToolbar();
		}

		internal void TryGetHeader(int MapFunction, int ErrorContext, string TimeFormatDay)
		{
			CheckSecondaryWorkbookOptions();
			if (PtMaxTrackSize.Count > 0)
			{
				// The new entry gets the next number above the current maximum. Once the list
				// passes 4112 entries, or the number passes 65534, the list is emptied and
				// numbering restarts from 0.
				MaxPosition = checked(MaxPosition + 1);
				PtMaxTrackSize.Insert(MapFunction, MaxPosition);
				if (PtMaxTrackSize.Count > 4112 ||
					MaxPosition > 65534u)
				{
					PtMaxTrackSize.Clear();
					MaxPosition = 0;
				}
			}

			string NumberFormat =
				NativeInt.AutoReloadTest(WhitespaceName, MapFunction, TimeFormatDay, MapFunction);

			WhitespaceName.SetContent(MapFunction, new ViewController(0L, ErrorContext, NumberFormat));
		}

		internal void VisitAnyNode(int ModeKind)
		{
			CheckSecondaryWorkbookOptions();

			if (PtMaxTrackSize.Count > 0)
			{
				PtMaxTrackSize.RemoveAt(ModeKind);
			}
			
			NativeInt.GetLambda(WhitespaceName.CheckOut(ModeKind),WhitespaceName, ModeKind);

			WhitespaceName.Restore(ModeKind);
		}
		#endregion

		internal DtoBase ServicePath
		{
			get { return NativeInt; }
		}

		internal void ReadOptions(CachedResource Pooled)
		{
			// InlineString is passed by ref, so HandleInclude can replace the field itself.
			LeafChar.HandleInclude(ref InlineString, Pooled);
		}

		private void CheckSecondaryWorkbookOptions()
		{
			if (PtMaxTrackSize.Count != SecondaryMail.RestCMD)
			{
				PtMaxTrackSize.Clear();
			}
		}

		internal void PushNS(ProfileLevel RelativePath)
		{
			MaxPosition = 0;
			// Values are read as 16-bit numbers, two bytes at a time. Values 3, 1, 2 give the list
			// [3, 1, 2] and MaxPosition 3, while any zero empties the list and stops the loop.
			for (int i = 0; i < RelativePath.DirtyBaseText.Length; i = checked(i + 2))
			{
				uint StyleXFDest = checked((uint)FlexCel.Core.ByteArrayOps.GetUInt16(RelativePath.DirtyBaseText, i));
				if (StyleXFDest <= 0)
				{
					MaxPosition = 0;
					PtMaxTrackSize.Clear();
					return;
				}

				PtMaxTrackSize.Add(StyleXFDest);
				if (StyleXFDest > MaxPosition) MaxPosition = StyleXFDest;
			}
		}

		internal void GetWindowTitle(uint IgnoreAreaUrl)
		{
			PtMaxTrackSize.Add(IgnoreAreaUrl);
			if (IgnoreAreaUrl > MaxPosition) MaxPosition = IgnoreAreaUrl;
		}

		internal long SetParameter()
		{
			CheckSecondaryWorkbookOptions();
			
			if (PtMaxTrackSize.Count > 4112 || PtMaxTrackSize.Count != WhitespaceName.RestCMD) 
				return 0;
			// The size is four bytes plus two per entry, so 3 entries give 10; a list that is too
			// long or out of step gives 0.
			return checked(4 + 2 * PtMaxTrackSize.Count);
		}

		internal int UpdateOpacity(int OpenWindows)
		{
			CheckSecondaryWorkbookOptions();
			// Past the end of the list the result is the index plus one, so an empty list maps 0
			// to 1.
			if (OpenWindows >= PtMaxTrackSize.Count) return checked(OpenWindows + 1);
			return checked((int)PtMaxTrackSize[OpenWindows]);
		}

		internal void IanaToWindows(MessageOpcode WholeSalePrice)
		{
			CheckSecondaryWorkbookOptions();
			if (PtMaxTrackSize.Count > 4112 || PtMaxTrackSize.Count != WhitespaceName.RestCMD) return;

			// The length passed is the same 2 * Count that SetParameter adds to 4.
			WholeSalePrice.CharTest1(317, checked((ushort)(2 * PtMaxTrackSize.Count)));

			for (int i = 0; i < PtMaxTrackSize.Count; i = checked(i + 1))
			{
				WholeSalePrice.OnValueChanged(checked((ushort)PtMaxTrackSize[i]));
			}
		}
	}
	#endregion
}
