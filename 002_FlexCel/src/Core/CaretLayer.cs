/*
 * Keeps coordinates within -4,000,000 to 4,000,000 on both axes. Some methods clamp single values
 * or a point in place and return true if anything moved. One only tests two values. Two clip a
 * rectangle, given either as edges or as origin plus size, to that box and return true when it
 * lies wholly outside, leaving it unchanged. The class is static and holds no state, so calls are
 * independent of each other.
 */
namespace FlexCel.Core
{
    #region Private Classes
    internal static class CaretLayer
{
	private const int InnerDisp = 4000000;

	private const int AttributeInfo = -4000000;

	/// <summary>
	/// Each value is clamped separately, so both may change in one call, and the result stays true
	/// once any clamp fires. Example: (5,000,000, -10) becomes (4,000,000, -10) and returns true.
	/// </summary>
	public static bool GetRegister(ref double IsUnknownBang, ref double AccessorSecond)
	{
		bool result = false;
		bool flag = IsUnknownBang > 4000000.0;
		if (flag)
		{
			IsUnknownBang = 4000000.0;
			result = true;
		}
		bool flag2 = AccessorSecond > 4000000.0;
		if (flag2)
		{
			AccessorSecond = 4000000.0;
			result = true;
		}
		bool flag3 = IsUnknownBang < -4000000.0;
		if (flag3)
		{
			IsUnknownBang = -4000000.0;
			result = true;
		}
		bool flag4 = AccessorSecond < -4000000.0;
		if (flag4)
		{
			AccessorSecond = -4000000.0;
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Returns true when either value lies outside the range, and false only when all four bounds
	/// hold. Any comparison with NaN is false, so a NaN argument also yields true.
	/// </summary>
	public static bool CancelStart(double BestPhoto, double IsReuseSlot)
	{
		bool flag = BestPhoto <= 4000000.0;
		bool result = true;
		if (flag)
		{
			bool flag2 = IsReuseSlot <= 4000000.0;
			if (flag2)
			{
				bool flag3 = BestPhoto >= -4000000.0;
				if (flag3)
				{
					bool flag4 = IsReuseSlot >= -4000000.0;
					result = !flag4;
				}
			}
		}
		return result;
	}

	public static bool OptionalQuery(ref TPointF KeyboardId)
	{
		bool result = false;
		bool flag = KeyboardId.X > 4000000.0;
		if (flag)
		{
			KeyboardId.X = 4000000.0;
			result = true;
		}
		bool flag2 = KeyboardId.Y > 4000000.0;
		if (flag2)
		{
			KeyboardId.Y = 4000000.0;
			result = true;
		}
		bool flag3 = KeyboardId.X < -4000000.0;
		if (flag3)
		{
			KeyboardId.X = -4000000.0;
			result = true;
		}
		bool flag4 = KeyboardId.Y < -4000000.0;
		if (flag4)
		{
			KeyboardId.Y = -4000000.0;
			result = true;
		}
		return result;
	}

	public static bool Described(ref TUIRectangle CanRemove)
	{
		// The rectangle is kept only if it overlaps the box. One lying fully beyond any side
		// returns true untouched.
		bool flag = CanRemove.Right >= -4000000.0 && CanRemove.Bottom >= -4000000.0 && CanRemove.Left <= 4000000.0 && CanRemove.Top <= 4000000.0;
		bool result;
		if (flag)
		{
			double left = (CanRemove.Left >= -4000000.0) ? CanRemove.Left : (-4000000.0);
			double right = (CanRemove.Right <= 4000000.0) ? CanRemove.Right : 4000000.0;
			double top = (CanRemove.Top >= -4000000.0) ? CanRemove.Top : (-4000000.0);
			double bottom = (CanRemove.Bottom <= 4000000.0) ? CanRemove.Bottom : 4000000.0;
			CanRemove = TUIRectangle.FromLTRB(left, top, right, bottom);
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	public static bool ReceiveMessage(ref double AdoUtil, ref double IfToken, ref double IsInProgress, ref double CCFormat)
	{
		double num = AdoUtil + IsInProgress;
		double num2 = IfToken + CCFormat;
		bool flag = num >= -4000000.0 && num2 >= -4000000.0 && AdoUtil <= 4000000.0 && IfToken <= 4000000.0;
		bool result;
		if (flag)
		{
			// Moving the origin up to the lower limit shrinks the size by the same amount, so the
			// far edge stays put. Example: x = -5,000,000 with width 2,000,000 ends at -3,000,000,
			// so x becomes -4,000,000 and width 1,000,000.
			bool flag2 = AdoUtil < -4000000.0;
			if (flag2)
			{
				AdoUtil = -4000000.0;
				IsInProgress = num - AdoUtil;
			}
			bool flag3 = IfToken < -4000000.0;
			if (flag3)
			{
				IfToken = -4000000.0;
				CCFormat = num2 - IfToken;
			}
			// Uses the end computed before the origin moved. Example: x = 3,000,000 with width
			// 2,000,000 ends at 5,000,000, so width becomes 1,000,000.
			bool flag4 = num > 4000000.0;
			if (flag4)
			{
				IsInProgress = 4000000.0 - AdoUtil;
			}
			bool flag5 = num2 > 4000000.0;
			if (flag5)
			{
				CCFormat = 4000000.0 - IfToken;
			}
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}
}
    #endregion Private classes
}
