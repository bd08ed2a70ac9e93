/*
 * Holds one axis's scaling state: two bounds, two step sizes, display flags, line, tick and range
 * options, and a logarithmic mode with its base. Bounds are stored as plain values but read and
 * written in log space through LastResult and OffsetTable. The two step sizes work the other way
 * round: they are stored as exponents and exposed as plain values. DeleteEvent and TestConcat
 * convert between the two spaces, and radar drawing in MyClass relies on them.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    class FavoriteSite 
    {
        internal double GeneratorLock;
        internal double CharRight;
        internal double NullableRole;
        internal double FailedMessage;
        internal bool Convention;
        internal bool PRIME1;
        internal bool Colorizer;
        internal double Rectyp;
        internal double ErrorException;
        public bool ObjectList;
        public bool Rotation;
        public bool BlobMD5;
        public bool StoppingCts;
        public bool PrivateKey;
        public bool Command2;
        public int DoAddTask;
        /// <summary>
        /// ModifierTable is reported except when IsInUse and Optimize are both set. In radar
        /// drawing, ModifierTable reverses the spoke direction on one axis and the radial direction
        /// on the other.
        /// </summary>
        public bool PathInfo
        {
            get
            {
                if (IsInUse && Optimize) return false;
                return ModifierTable;
            }
        }
        internal bool DetailedFlat;
        internal TFlxChartFont DoKeywordRole;
        internal string OrdinaryUser;
        internal string UnaryPlus;
        [Borrower]
        internal TAxisLineOptions CalendarAPI;
        [Borrower]
        internal TAxisTickOptions InternalError;
        [Borrower]
        internal TAxisRangeOptions Cancelled;
        internal bool Optimize;

        internal bool ModifierTable;
        /// <summary>
        /// When true, values are handled in logarithmic space with NotRole as the base.
        /// </summary>
        internal bool KeyValueForm;
        internal double NotRole;
        internal bool RelativeUri;
        internal TDateUnits IntProperty2;
        internal TDateUnits ReadAsBytes;
        internal TDateUnits TotalSnapshots;
        internal bool Watch;
        internal bool SiteUrl;

        internal TUIRectangle UseCookies;
        internal object[,] AsyncWaitEvent;
        internal string[,] EndpointOrder;
        internal bool CloudSetup;
        internal TDataLabel Managed;
        internal ProactiveModel EnglishOnly;
        internal ProactiveModel Alternate;
        public bool IsInUse;

        internal FavoriteSite
        (
            double minValue
            , double maxValue
            , double majorUnit
            , double minorUnit
            , bool firstFlag
            , bool secondFlag
            , bool thirdFlag
            , bool fourthFlag
        )
        {
            GeneratorLock = minValue;
            CharRight = maxValue;
            NullableRole = majorUnit;
            FailedMessage = minorUnit;
            Convention = firstFlag;
            Colorizer = secondFlag;
            PRIME1 = thirdFlag;
            SiteUrl = fourthFlag;
        }

        /// <summary>
        /// Maps a plain value into axis space: log base NotRole in log mode, unchanged otherwise.
        /// Zero gives negative infinity and negatives give NaN, which the radar code records as
        /// empty points.
        /// </summary>
        internal double DeleteEvent(double value)
        {
            if (!KeyValueForm) return value;

            if (NotRole == 10) return Math.Log10(value);
            else return Math.Log(value, NotRole);
        }

        /// <summary>
        /// This is the inverse of DeleteEvent. For example, base 10 and value 2 give 100.
        /// </summary>
        internal double TestConcat(double value)
        {
            if (!KeyValueForm) return value;
            return Math.Pow(NotRole, value);
        }

        internal double Symbols
        {
            get { return DeleteEvent(Rectyp); }
            set { Rectyp = TestConcat(value); }
        }

        /// <summary>
        /// With base 10, setting 2 stores 100 in GeneratorLock, and reading it back returns 2.
        /// </summary>
        internal double LastResult
        {
            get { return DeleteEvent(GeneratorLock); }
            set
            {
                GeneratorLock = TestConcat(value);
            }
        }
        internal double OffsetTable
        {
            get { return DeleteEvent(CharRight); }
            set
            {
                CharRight = TestConcat(value);
            }
        }

        internal double PrefixString
        {
            get { return TestConcat(FailedMessage); }
            set
            {
                // In log mode, a step smaller than the base is raised to the base. With base 10,
                // setting 5 stores log10(10) = 1, and the getter then returns 10.
                if (KeyValueForm && value < NotRole) FailedMessage = DeleteEvent(NotRole);
                else FailedMessage = DeleteEvent(value);
            }
        }

        internal double CharacterClass
        {
            get { return TestConcat(NullableRole); }
            set
            {
                if (KeyValueForm && value < NotRole) NullableRole = DeleteEvent(NotRole);
                else NullableRole = DeleteEvent(value);
            }
        }

    }
}
