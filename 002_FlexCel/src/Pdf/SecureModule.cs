namespace FlexCel.Pdf
{
    /// <summary>
    /// Represents the width of a string or one portion of a string.
    /// </summary>
    internal struct SecureModule
    {
        /// <summary>
        /// Contains the text to draw.
        /// </summary>
        public readonly byte[] BottomFiller;
        /// <summary>
        /// Contains the kerning necessary to fit the whole string in RunWidth.
        /// </summary>
        public readonly double FreePageMap;
        /// <summary>
        /// Contains the kerning that should be added to fit this portion of the string in Width.
        /// </summary>
        public readonly double AssertVar;

        /// <summary>
        /// Base width and extra width. RetryToolTip is their sum.
        /// </summary>
        public readonly double RegularLog;
        public readonly double NoSystem;
        
        /// <summary>
        /// Two parts that add up to Translations.
        /// </summary>
        public readonly double Subject;
        public readonly double LineRange;

        public double RetryToolTip
        {
            get
            {
                return RegularLog + NoSystem;
            }
        }

        public double Translations
        {
            get
            {
                return Subject + LineRange;
            }
        }
        
        /// <summary>
        /// Unkerned piece that holds only its width.
        /// </summary>
        public SecureModule(byte[] MergeLayerDown, double ServerVersion)
        {
            BottomFiller = MergeLayerDown;
            FreePageMap = 0;
            AssertVar = 0;

            RegularLog = ServerVersion;
            NoSystem = 0;
            Subject = 0;
            LineRange = 0;
        }
            
         public SecureModule(byte[] MonthlyToken, double ActiveEvals, double RecentData, double IsRendering, double EndOffset, double MsDateLocal, double EventDate)
        {
            BottomFiller = MonthlyToken;
            FreePageMap = ActiveEvals;
            AssertVar = RecentData;
            RegularLog = IsRendering;
            NoSystem = EndOffset;
            Subject = MsDateLocal;
            LineRange = EventDate;
        }
    }
}
