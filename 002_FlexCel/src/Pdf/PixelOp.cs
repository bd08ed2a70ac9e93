/*
 * Decides, from the class that SelectAny gives a value, whether a matching loop steps over that
 * value.
 */
namespace FlexCel.Pdf
{
    internal class PixelOp
    {
        #region Variables
        public DateTimeParser SelectAny;
        #endregion
    
        #region Public Methods
        /// <summary>
        /// Values of class Propery, InXmlMode or CbLocals are skipped when bit 0x2, 0x4 or 0x8,
        /// respectively, is set in SortDirection. Every other class, and any value when SelectAny
        /// is null, is kept. For example, flags 0x6 skip Propery and InXmlMode but keep CbLocals.
        /// </summary>
        public bool DrawSpline(ushort Persistence, ushort SortDirection)
        {
            if (SelectAny == null) return false;

            switch ((DynamicErasure)SelectAny.OnConnection(Persistence))
            {
                case DynamicErasure.LiteralSingle:
                    return false;

                case DynamicErasure.Propery:
                    return (SortDirection & 0x2) != 0;

                case DynamicErasure.InXmlMode:
                    return (SortDirection & 0x4) != 0;

                case DynamicErasure.CbLocals:
                    return (SortDirection & 0x8) != 0;
                
                case DynamicErasure.ScriptHtml:
                    return false;

    
                default:
                    return false;
            }
        }

        #endregion
    
        #region Internal methods
        /// <summary>
        /// True only when SelectAny maps the value to 3; false when there is no mapper.
        /// </summary>
        internal bool Start1(ushort LogInterval)
        {
            if (SelectAny == null) return false;
            return SelectAny.OnConnection(LogInterval) == 3;

        }
        #endregion
    
    }
}
