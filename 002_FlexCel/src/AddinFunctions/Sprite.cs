/*
 * Counts distinct dates that fall inside an inclusive span and land on weekdays not masked by a
 * per-day flag array. Each value is floored to a whole day and converted using the workbook's 1904
 * setting. Dates outside the span are kept in a separate set that EnumTypeSpecs queries.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{
	internal class Sprite : IUserDefinedFunctionAggregator
	{
		private System.DateTime Adorner;
		private System.DateTime IgnoredObject;
		internal bool[] ExtraLow;
		private ExcelFile FromDate;

        private Dictionary<DateTime, DateTime> ErrorResult = new Dictionary<DateTime, DateTime>();
        private Dictionary<DateTime, DateTime> RESERVERD = new Dictionary<DateTime, DateTime>();

        /// <summary>
        /// The two dates may come in either order; they are sorted so that Adorner is the earlier
        /// bound. The flag array is indexed by DayOfWeek, Sunday being 0, so it needs at least
        /// seven entries.
        /// </summary>
        public Sprite(ExcelFile FavoriteSiteId, System.DateTime IsExpando, System.DateTime ResolutionUsec, bool[] UselessOption1)
		{
			FromDate = FavoriteSiteId;

            if (IsExpando <= ResolutionUsec)
			{
                Adorner = IsExpando;
                IgnoredObject = ResolutionUsec;
			}
			else
			{
                Adorner = ResolutionUsec;
                IgnoredObject = IsExpando;
			}
			ExtraLow = UselessOption1;
		}

        public bool Process(double CtorInfo, out TFlxFormulaErrorValue HasScopes)
		{
			HasScopes = TFlxFormulaErrorValue.ErrNA;

			System.DateTime Fill;
            // Negative serials, or serials that fail to convert, report ErrNum and return false.
            // Every other input returns true.
            if (CtorInfo < 0 || !FlxDateTime.TryFromOADate(Math.Floor(CtorInfo), FromDate.OptionsDates1904, out Fill))
			{
				HasScopes = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

            if (Fill < Adorner || Fill > IgnoredObject)
            {
                // A repeated date outside the span is stored once.
                RESERVERD[Fill] = Fill;
                return true;
            }
            
            // The check comes before Add, so Add never sees a duplicate key; masked weekdays are
            // never counted.
            if (RightsFor(Fill)) return true;
            ErrorResult.Add(Fill, Fill);

			return true;
		}

        public bool RightsFor(DateTime SafePaths)
		{
            return ToCairoColor(SafePaths) || ErrorResult.ContainsKey(SafePaths);
		}

        public bool ToCairoColor(DateTime ExpectedUser)
		{
			return ExtraLow[(int)ExpectedUser.DayOfWeek];
		}

        public bool EnumTypeSpecs(DateTime ErrorMessages)
        {
            return RESERVERD.ContainsKey(ErrorMessages);
        }

		/// <summary>
		/// The number of distinct in-span, unmasked dates seen so far.
		/// </summary>
		public int PostField
		{
			get
			{
				return ErrorResult.Count;
			}
		}
	}
}
