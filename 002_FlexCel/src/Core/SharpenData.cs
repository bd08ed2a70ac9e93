/*
 * Builds point arrays for cubic Bézier paths, where each segment after the first point takes three
 * points: two controls and an end. Straight lines are stored as segments whose controls repeat
 * their endpoints, and Unprotect supplies quarter arcs of an ellipse. The other methods combine
 * these into a full ellipse, into lines and rounded corners appended to a list, or into a line
 * plus arc written into an array. Every writer reads the point just before where it writes, so the
 * path must already hold a start point.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    #region Private Classes
    internal static class SharpenData
{
	public static TPointF[] PageCancelled(ref TPointF[] IsFirstPage)
	{
		bool flag = IsFirstPage == null || IsFirstPage.Length == 0;
		TPointF[] result;
		if (flag)
		{
			result = null;
		}
		else
		{
			// A valid path has 4, 7, 10, … points, and shorter or misaligned input is padded by
			// repeating its last point. Examples: 5 points gives 7 + 0 = 7, and 8 points gives 7 +
			// 3 = 10. Valid input comes back as the same array.
			bool flag2 = IsFirstPage.Length < 4 || (IsFirstPage.Length - 4) % 3 != 0;
			if (flag2)
			{
				int num = 4;
				bool flag3 = IsFirstPage.Length > num;
				if (flag3)
				{
					num = 7 + (IsFirstPage.Length - 5) / 3 * 3;
				}
				TPointF[] array = new TPointF[num];
				Array.Copy(IsFirstPage, array, IsFirstPage.Length);
				for (int i = IsFirstPage.Length; i < num; i++)
				{
					array[i] = IsFirstPage[IsFirstPage.Length - 1];
				}
				result = array;
			}
			else
			{
				result = IsFirstPage;
			}
		}
		return result;
	}

	/// <summary>
	/// Writes three points from OtherIds that draw a quarter arc from the point at OtherIds - 1,
	/// with radii AllowedMethods and Superposition. IsDeferred picks the end offset: 0 gives (+x,
	/// -y), 1 gives (+x, +y), 2 gives (-x, +y) and 3 gives (-x, -y). The first control moves along
	/// x for 1 and 3 and along y for 0 and 2, at 0.5541 times the radius.
	/// </summary>
	public static void Unprotect(TPointF[] VarianceToken, int OtherIds, double AllowedMethods, double Superposition, int IsDeferred)
	{
		int num = (IsDeferred > 1) ? (-1) : 1;
		int num2;
		switch (IsDeferred)
		{
		case 0:
		case 3:
			num2 = 1;
			break;
		default:
			num2 = -1;
			break;
		}
		int num3 = num2;
		int num4;
		switch (IsDeferred)
		{
		case 1:
		case 3:
			num4 = 0;
			break;
		default:
			num4 = 1;
			break;
		}
		int num5 = num4;
		double num6 = 0.5541 * AllowedMethods * (double)(-num3);
		double num7 = 0.5541 * Superposition * (double)(-num);
		// The end point is written first because the second control is measured from it.
		VarianceToken[OtherIds + 2] = new TPointF(VarianceToken[OtherIds - 1].X + AllowedMethods * (double)num, VarianceToken[OtherIds - 1].Y + Superposition * (double)(-num3));
		VarianceToken[OtherIds] = new TPointF(VarianceToken[OtherIds - 1].X + num6 * (double)(1 - num5), VarianceToken[OtherIds - 1].Y + num7 * (double)num5);
		VarianceToken[OtherIds + 1] = new TPointF(VarianceToken[OtherIds + 2].X + num6 * (double)num5, VarianceToken[OtherIds + 2].Y + num7 * (double)(1 - num5));
	}

	public static TPointF[] AcquireToken(double WholeSalePrice, double AnotherThing, double PauseSession, double AmountChanged)
	{
		// One start point plus four three-point arcs makes 13. From (x + rx, y), quadrants 1, 2, 3
		// and 0 reach (x + 2rx, y + ry), (x + rx, y + 2ry), (x, y + ry) and back.
		TPointF[] array = new TPointF[13];
		array[0] = new TPointF(WholeSalePrice + PauseSession, AnotherThing);
		Unprotect(array, 1, PauseSession, AmountChanged, 1);
		Unprotect(array, 4, PauseSession, AmountChanged, 2);
		Unprotect(array, 7, PauseSession, AmountChanged, 3);
		Unprotect(array, 10, PauseSession, AmountChanged, 0);
		return array;
	}

	/// <summary>
	/// Appends a straight line as a segment whose controls equal its ends. The list must not be
	/// empty, since the first step reads its last point.
	/// </summary>
	public static void ReadBuffer(List<TPointF> ErrorException, double SubClassMaps, double MyAmbrosia)
	{
		ErrorException.Add(ErrorException[ErrorException.Count - 1]);
		ErrorException.Add(new TPointF(SubClassMaps, MyAmbrosia));
		ErrorException.Add(ErrorException[ErrorException.Count - 1]);
	}

	public static void ParseXml(List<TPointF> AllDayLower, double ActiveText, double OfficeLocation, double RedirectUrl, int LeaseDuration)
	{
		ClearWith(AllDayLower, ActiveText, OfficeLocation, RedirectUrl, RedirectUrl, LeaseDuration);
	}

	private static void ClearWith(List<TPointF> LastSegment, double DebugMode, double TokenUri, double IsOverridable, double UserService, int TestUtterances)
	{
		// The corner code sets where the line stops short of the corner: 3 shifts x by +rx, 1 by
		// -rx, 0 shifts y by +ry, and 2 by -ry. Example: corner 0 at (10, 20) with radius 5 ends
		// the line at (10, 25) and the arc at (15, 20).
		int num = (TestUtterances == 3) ? 1 : ((TestUtterances == 1) ? (-1) : 0);
		int num2 = (TestUtterances == 0) ? 1 : ((TestUtterances == 2) ? (-1) : 0);
		ReadBuffer(LastSegment, DebugMode + (double)num * IsOverridable, TokenUri + (double)num2 * UserService);
		// Without two positive radii only the line is added, and with radius 0 it ends at the
		// corner itself.
		bool flag = IsOverridable > 0.0 && UserService > 0.0;
		if (flag)
		{
			TPointF[] array = new TPointF[4];
			array[0] = LastSegment[LastSegment.Count - 1];
			Unprotect(array, 1, IsOverridable, UserService, TestUtterances);
			for (int i = 1; i < array.Length; i++)
			{
				LastSegment.Add(array[i]);
			}
		}
	}

	public static void ShowErrorBox(TPointF[] Escaped, int TabCount, double IsEmail, int NumberReturned, double QueryOperators, double Drawable)
	{
		ExecuteHooks(Escaped, TabCount, IsEmail, IsEmail, NumberReturned, QueryOperators, Drawable);
	}

	public static void ExecuteHooks(TPointF[] DbMetadata, int InsertColumns, double SupportsMeta, double ListDatabases, int NewStartDate, double Conneg, double AsInt32)
	{
		// Fills six slots from InsertColumns: a straight segment to the previous point plus
		// (Conneg, AsInt32), then an arc from there. The array needs room through InsertColumns +
		// 5.
		DbMetadata[InsertColumns] = DbMetadata[InsertColumns - 1];
		DbMetadata[InsertColumns + 1] = new TPointF(DbMetadata[InsertColumns - 1].X + Conneg, DbMetadata[InsertColumns - 1].Y + AsInt32);
		DbMetadata[InsertColumns + 2] = DbMetadata[InsertColumns + 1];
		Unprotect(DbMetadata, InsertColumns + 3, SupportsMeta, ListDatabases, NewStartDate);
	}
}
    #endregion Private classes
}
