/*
 * Pairs a name string with a computed UnboxCast and caches the last computed double, keyed by a
 * Guid. CanExecuteRedo reuses LineFeed while the Guid matches SetCount, and otherwise recomputes
 * it through GetEndRegion. BuildOptions can seed that cache directly. The three scaling helpers
 * build on this value and divide by 12700 at the end.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class Expando
	{
		internal string ColumnDecProp2;
		internal UnboxCast Received;

		internal double LineFeed;
		internal Guid SetCount;

        internal Expando(string ShowVersion, UnboxCast CtorParams)
		{
			ColumnDecProp2 = ShowVersion;
			Received = CtorParams;
		}

		internal double CanExecuteRedo(int LastUsedAt, TDrawingRelativeRect SelectionPath, Guid Attendance)
		{
			// Passing the same Guid again returns the cached value without calling GetEndRegion,
			// while a fresh Guid.NewGuid(), as in ConvertFrom, forces a recomputation.
			if (SetCount == Attendance) return LineFeed;

			LineFeed = (double)Received.GetEndRegion(LastUsedAt, SelectionPath, Attendance);
			SetCount = Attendance;
			return LineFeed;
		}

		internal double VariadicArgs3a(TDrawingRelativeRect HourlyWage, Guid RelativePath, double Deselect, double BarValue2)
		{
			double left = CanExecuteRedo(0, HourlyWage, RelativePath);
			if (Deselect != 0)
			{
				// Example: with Deselect 100, BarValue2 50 and a computed 254000, left becomes
				// 50*254000/100 = 127000, and the method returns 10.
				left = BarValue2 * left / Deselect;
			}
			return left / 12700.0;
		}

		internal double GetStructInfo(TDrawingRelativeRect ResponseStatus, Guid Checkpoint, double CounterName)
		{
			double left = CanExecuteRedo(0, ResponseStatus, Checkpoint);
			if (CounterName != 0)
			{
				left = ResponseStatus.Width * left / CounterName;
			}
			return (ResponseStatus.Left + left) / 12700.0;
		}


		internal double GetPersistNull(TDrawingRelativeRect CurrentContext, Guid StartTags, double CurrentPolicy)
		{
			double left = CanExecuteRedo(0, CurrentContext, StartTags);
			if (CurrentPolicy != 0)
			{
				left = CurrentContext.Height * left / CurrentPolicy;
			}
			return (CurrentContext.Top + left) / 12700.0;
		}

		internal string ConvertFrom()
		{
			if (ColumnDecProp2 != null) return ColumnDecProp2;
			return Convert.ToString(Received.GetEndRegion(0, new TDrawingRelativeRect(0, 0, 0, 0), Guid.NewGuid()), CultureInfo.InvariantCulture);
		}

        public Expando CheckState(CharConstant HasYield)
		{
			Expando ret;
			// When MarkType finds the name, its out value is returned. Otherwise a new Expando
			// keeps the name and copies Received, so its cache fields start at their defaults.
			if (ColumnDecProp2 != null && HasYield.MarkType(ColumnDecProp2, false, out ret)) return ret;
			return new Expando(ColumnDecProp2, Received == null ? null : (UnboxCast)Received.AsInt32Test(HasYield));
		}

		public void BuildOptions(Guid SortDirection, double CastTypeToken)
		{
			SetCount = SortDirection;
			LineFeed = CastTypeToken;
		}

        public override string ToString()
        {
            return "[" + ColumnDecProp2 + ": " + "(" + Received.ToString() + ")" + "] ";
        }

		public override bool Equals(object Nickname)
		{
			Expando de = Nickname as Expando;
			if (de == null) return false;

			if (!object.Equals(ColumnDecProp2, de.ColumnDecProp2)) return false;
			if (!object.Equals(Received, de.Received)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

	}


}
