/*
 * Immutable holder for a byte array and six doubles. The short constructor sets only the array and
 * MaxPoolSize; the long one sets every field in parameter order.
 */
namespace FlexCel.Pdf
{
    #region Struct InsertFlags
    internal  struct InsertFlags
    {
        public  readonly byte[] TokenScope;
        public  readonly double DelayTime;
        public  readonly double Hashcode;
        public  readonly double MaxPoolSize;
        public  readonly double PrimaryContext;
        public  readonly double ColumnJobClass;
        public  readonly double NormalSched;

        /// <summary>
        /// Leaves the five other doubles at 0, so ReflectedType equals MaxPoolSize and Expando is
        /// 0.
        /// </summary>
        public  InsertFlags(byte[] ArraysReceived, double  EffMtimeMs)
        {
            TokenScope = ArraysReceived;
            DelayTime = 0;
            Hashcode = 0;
            MaxPoolSize = EffMtimeMs;
            PrimaryContext = 0;
            ColumnJobClass = 0;
            NormalSched = 0;
        }

        public  InsertFlags(byte[] DeviceAddressList, double  WarningDate, double  FieldEscaped, double  SheetMempool, double  Serializable, double  Useless, double  DoResults)
        {
            TokenScope = DeviceAddressList;
            DelayTime = WarningDate;
            Hashcode = FieldEscaped;
            MaxPoolSize = SheetMempool;
            PrimaryContext = Serializable;
            ColumnJobClass = Useless;
            NormalSched = DoResults;
        }

        /// <summary>
        /// Sum of MaxPoolSize and PrimaryContext. For example, 500 and 20 give 520.
        /// </summary>
        public  double  ReflectedType { get { return MaxPoolSize + PrimaryContext; } }
        /// <summary>
        /// Sum of ColumnJobClass and NormalSched. NewRow always passes 0 for ColumnJobClass, so for
        /// its runs this is just NormalSched.
        /// </summary>
        public  double  Expando { get { return ColumnJobClass + NormalSched; } }

    }
    #endregion
}
