using System;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class FlxDateTimeTests
	{
		[Theory]
		[InlineData(1, 1900, 1, 1)]
		[InlineData(59, 1900, 2, 28)]
		[InlineData(61, 1900, 3, 1)]
		[InlineData(43831, 2020, 1, 1)]
		public void SerialsOfThe1900SystemKeepItsLeapDay(double serial, int year, int month, int day)
		{
			// 1900-02-29 (serial 60) never existed, so serials before it are one day behind the
			// OLE automation dates and the ones after it agree with them.
			Assert.Equal(new DateTime(year, month, day), FlxDateTime.FromOADate(serial, false));
			Assert.Equal(serial, FlxDateTime.ToOADate(new DateTime(year, month, day), false));
		}

		[Fact]
		public void The1904SystemStartsIn1904()
		{
			Assert.Equal(new DateTime(1904, 1, 1), FlxDateTime.FromOADate(0, true));
			Assert.Equal(42369, FlxDateTime.ToOADate(new DateTime(2020, 1, 1), true));
		}

		[Fact]
		public void DatesBeforeTheSystemAndOutOfRangeSerialsAreRejected()
		{
			double serial;
			Assert.False(FlxDateTime.TryToOADate(new DateTime(1903, 12, 31), true, out serial));
			DateTime date;
			Assert.False(FlxDateTime.TryFromOADate(double.NaN, false, out date));
			Assert.False(FlxDateTime.TryFromOADate(3000000, false, out date));
			Assert.False(FlxDateTime.IsValidDate(-1, false));
		}

		[Fact]
		public void ATimeWithNoDateIsItsFractionOfADay()
		{
			// The time functions and time texts ("18:00") give a DateTime in year 1: its serial is the time of day.
			DateTime sixPm = new DateTime(1, 1, 1, 18, 0, 0);
			foreach (bool dates1904 in new[] { false, true })
			{
				Assert.Equal(0.75, FlxDateTime.ToOADate(sixPm, dates1904, false), 10);
				Assert.Equal(0.75, FlxDateTime.ToOADate(sixPm, dates1904, true), 10);
			}
			Assert.Equal(43831.5, FlxDateTime.ToOADate(new DateTime(2020, 1, 1, 12, 0, 0), false, false));
		}

		[Fact]
		public void IsoDatesOfFilesReadAsSerials()
		{
			Assert.Equal(43831.5, FlxDateTime.FromISO8601("2020-01-01T12:00:00", false));
			Assert.Equal("2020-01-01T12:00:00", FlxDateTime.ToISO8601Local(43831.5, false));
		}
	}
}
