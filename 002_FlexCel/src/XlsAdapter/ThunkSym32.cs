using System;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal static class ThunkSym32
	{
		/// <summary>
		/// Builds a TFlxBorders from the element at CursorID. The diagonal attributes are read
		/// first, then each child name is routed to AddUsageVector for the matching side.
		/// BlockStack, when given, records which parts were present. NullableDouble, when given,
		/// receives the horizontal and vertical borders; without it those children go to
		/// TestNullValue like unknown names.
		/// </summary>
		internal static TFlxBorders PreferConvert(LeafNestTypeEx CursorID, TFlxApplyBorders BlockStack, GenericImpl NullableDouble)
		{
			TFlxBorders base1645 = new TFlxBorders();
			if (CursorID.WriteValue("diagonalUp", false))
			{
				base1645.DiagonalStyle = TFlxDiagonalBorder.DiagUp;
			}

			// The diagonals combine here: up alone gives DiagUp and down alone gives DiagDown.
			// Both give Both, because this check finds DiagUp already set by the step above.
			if (CursorID.WriteValue("diagonalDown", false))
			{
				if (base1645.DiagonalStyle == TFlxDiagonalBorder.DiagUp) base1645.DiagonalStyle = TFlxDiagonalBorder.Both; else base1645.DiagonalStyle = TFlxDiagonalBorder.DiagDown;
			}

			if (BlockStack != null) 
			{
				// This tests only whether either attribute is present, not its value, so a
				// diagonal attribute read as false still marks DiagonalStyle as applied.
				if (CursorID.HasAttribute("diagonalDown") || CursorID.HasAttribute("diagonalUp"))
				{
					BlockStack.DiagonalStyle = true;
				}
			}

			// base1646 is kept for the TestTwoEs loop condition. The two early returns below hand
			// back the result with only the diagonal settings filled.
			string base1646 = CursorID.ParseHexString();
			if (CursorID.ConsumedData) 
			{
				CursorID.ReleaseLock(); return base1645;
			}
			if (!CursorID.ReleaseLock()) { return base1645; }
			while (!CursorID.TestTwoEs(base1646))
			{
				switch (CursorID.EnqueueEvents())
				{
					case "bottom":
						AddUsageVector(CursorID, ref base1645.Bottom);
						if (BlockStack != null) BlockStack.Bottom = true;
						break;
					case "diagonal":
						AddUsageVector(CursorID, ref base1645.Diagonal);
						if (BlockStack != null) BlockStack.Diagonal = true;
						break;
					case "left":
					// "start" is treated the same as "left", and "end" the same as "right",
					// matching the names ShouldBeSameAs writes when ServicePoint is true.
					case "start":
						AddUsageVector(CursorID, ref base1645.Left);
						if (BlockStack != null) BlockStack.Left = true;
						break;
					case "right":
					case "end":
						AddUsageVector(CursorID, ref base1645.Right);
						if (BlockStack != null) BlockStack.Right = true;
						break;
					case "top":
						AddUsageVector(CursorID, ref base1645.Top);
						if (BlockStack != null) BlockStack.Top = true;
						break;
					case "horizontal":
						if (NullableDouble != null) 
						{
							AddUsageVector(CursorID, ref NullableDouble.HwndParent); NullableDouble.Fixtures = true;
						}
						else { CursorID.TestNullValue(); }

						break;
					case "vertical":
						if (NullableDouble != null)
						{
							AddUsageVector(CursorID, ref NullableDouble.RootLocations); NullableDouble.ValidateServer = true;
						}
						else { CursorID.TestNullValue(); }

						break;
					// Any other child name goes to TestNullValue and leaves both the result and
					// BlockStack unchanged.
					default:
						CursorID.TestNullValue();
						break;
				}
			}
			return base1645;
		}


		/// <summary>
		/// Fills a single border passed by ref, so the caller's TFlxBorders field is changed in
		/// place. If there is no style attribute, the existing Style stays as it was. A "color"
		/// child is read through OptionInfo.AfterTestRun, with DefaultForeground as the automatic
		/// fallback.
		/// </summary>
		private static void AddUsageVector(LeafNestTypeEx PreviousUrl, ref TFlxOneBorder LessSource)
		{
			string base1647 = PreviousUrl.GetAttribute("style");
			if (base1647 != null) 
			{
				LessSource.Style = CreateIterator(base1647);
			}

			string base1648 = PreviousUrl.ParseHexString();
			if (PreviousUrl.ConsumedData) 
			{
				PreviousUrl.ReleaseLock(); return;
			}
			if (!PreviousUrl.ReleaseLock()) { return; }
			while (!PreviousUrl.TestTwoEs(base1648))
			{
				if (PreviousUrl.EnqueueEvents() == "color")
				{
					LessSource.Color = OptionInfo.AfterTestRun(PreviousUrl, TAutomaticColor.DefaultForeground);
					PreviousUrl.TextSpecBasics();
				}
				else
				{
					PreviousUrl.TestNullValue();

				}
			}

		}

		/// <summary>
		/// Maps the style attribute text to a TFlxBorderStyle. Any name not listed, including
		/// "none", falls through to None.
		/// </summary>
		private static TFlxBorderStyle CreateIterator(string EventEntryHTML)
		{
			switch  (EventEntryHTML)
			{
				case "dashDot":
					return TFlxBorderStyle.Dash_dot;
				case "dashDotDot":
					return TFlxBorderStyle.Dash_dot_dot;
				case "dashed":
					return TFlxBorderStyle.Dashed;
				case "dotted":
					return TFlxBorderStyle.Dotted;
				case "double":
					return TFlxBorderStyle.Double;
				case "hair":
					return TFlxBorderStyle.Hair;
				case "medium":
					return TFlxBorderStyle.Medium;
				case "mediumDashDot":
					return TFlxBorderStyle.Medium_dash_dot;
				case "mediumDashDotDot":
					return TFlxBorderStyle.Medium_dash_dot_dot;
				case "mediumDashed":
					return TFlxBorderStyle.Medium_dashed;
				case "slantDashDot":
					return TFlxBorderStyle.Slanted_dash_dot;
				case "thick":
					return TFlxBorderStyle.Thick;
				case "thin":
					return TFlxBorderStyle.Thin;
			}
		
			return TFlxBorderStyle.None;
		}

		/// <summary>
		/// Inverse of CreateIterator, so the two round-trip: "thin" gives Thin, which gives "thin"
		/// again. None and any unlisted value are written as "none".
		/// </summary>
		private static string GetValue1(TFlxBorderStyle Postal)
		{
			switch (Postal)
			{
				case TFlxBorderStyle.Dash_dot:
					return "dashDot";
				case TFlxBorderStyle.Dash_dot_dot:
					return "dashDotDot";
				case TFlxBorderStyle.Dashed:
					return "dashed";
				case TFlxBorderStyle.Dotted:
					return "dotted";
				case TFlxBorderStyle.Double:
					return "double";
				case TFlxBorderStyle.Hair:
					return "hair";
				case TFlxBorderStyle.Medium:
					return "medium";
				case TFlxBorderStyle.Medium_dash_dot:
					return "mediumDashDot";
				case TFlxBorderStyle.Medium_dash_dot_dot:
					return "mediumDashDotDot";
				case TFlxBorderStyle.Medium_dashed:
					return "mediumDashed";
				case TFlxBorderStyle.Slanted_dash_dot:
					return "slantDashDot";
				case TFlxBorderStyle.Thick:
					return "thick";
				case TFlxBorderStyle.Thin:
					return "thin";
				default:
					return "none";
			}
		
		}

		/// <summary>
		/// Writer counterpart of PreferConvert. The diagonal flags are written with false as the
		/// default, and OrderType.DiagonalStyle is passed along. ServicePoint chooses between
		/// start/end and left/right names. The vertical and horizontal borders are written only
		/// when IsFlaged is not null.
		/// </summary>
		internal static void ShouldBeSameAs(IFlexCelPalette IsUnrealized, CtorDelegate TestRegister, TFlxBorders DataSubtypeId, TFlxApplyBorders OrderType, GenericImpl IsFlaged, bool SourceFiles, bool TestProperty1, bool ServicePoint)
		{
			TestRegister.RemoveChain("diagonalDown", DataSubtypeId.DiagonalStyle == TFlxDiagonalBorder.DiagDown || DataSubtypeId.DiagonalStyle == TFlxDiagonalBorder.Both, false, OrderType.DiagonalStyle);
			TestRegister.RemoveChain("diagonalUp", DataSubtypeId.DiagonalStyle == TFlxDiagonalBorder.DiagUp || DataSubtypeId.DiagonalStyle == TFlxDiagonalBorder.Both, false, OrderType.DiagonalStyle);
		
			string base1649 = (ServicePoint)? "start" : "left";
			string base1650 = (ServicePoint)? "end" : "right";
		
			TestMapBoolean(IsUnrealized, TestRegister, base1649, DataSubtypeId.Left, OrderType.Left, SourceFiles, TestProperty1);
			TestMapBoolean(IsUnrealized, TestRegister, base1650, DataSubtypeId.Right, OrderType.Right, SourceFiles, TestProperty1);
			TestMapBoolean(IsUnrealized, TestRegister, "top", DataSubtypeId.Top, OrderType.Top, SourceFiles, TestProperty1);
			TestMapBoolean(IsUnrealized, TestRegister, "bottom", DataSubtypeId.Bottom, OrderType.Bottom, SourceFiles, TestProperty1);
			TestMapBoolean(IsUnrealized, TestRegister, "diagonal", DataSubtypeId.Diagonal, OrderType.Diagonal, SourceFiles, TestProperty1);

			if  (IsFlaged != null)
			{
				TestMapBoolean(IsUnrealized, TestRegister, "vertical", IsFlaged.RootLocations, IsFlaged.ValidateServer, SourceFiles, TestProperty1);
				TestMapBoolean(IsUnrealized, TestRegister, "horizontal", IsFlaged.HwndParent, IsFlaged.Fixtures, SourceFiles, TestProperty1);
			}
		}

		/// <summary>
		/// Writes one border element. The flag passed to TestBsonDouble is TriggerKey &amp;&amp;
		/// !AFloat: TriggerKey true with AFloat false gives true, and AFloat true always gives
		/// false.
		/// </summary>
		private static void TestMapBoolean(IFlexCelPalette SpaRoom15, CtorDelegate CacheFilename, string RunningVersion, TFlxOneBorder Counter8, bool AFloat, bool TriggerKey, bool DelaySign)
		{
			CacheFilename.TestBsonDouble(RunningVersion, TriggerKey && !AFloat);

			// A border with style None gets no style or color written, and MultiFileWrite then
			// runs only once, at the end. With a style, MultiFileWrite runs twice: once after the
			// color and once at the end.
			if (Counter8.Style != TFlxBorderStyle.None)
			{
				CacheFilename.InState("style", GetValue1(Counter8.Style));
				CacheFilename.ShortDateTest("color");
				OptionInfo.AddLocation(SpaRoom15, CacheFilename, Counter8.Color, DelaySign);
				CacheFilename.MultiFileWrite();
			}
			CacheFilename.MultiFileWrite();
		}
	}
}
