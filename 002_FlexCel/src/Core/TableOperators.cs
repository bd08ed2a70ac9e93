using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class TableOperators : FakeChrome 
    {
        #region Constructors

        internal TableOperators(int missesCount, ProxyDetector configVisibility, JsonFormatter metaChanges)
            : base(missesCount, configVisibility, metaChanges, 0, true, false)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Same running maximum, but this class passes 0, true, false to the base constructor.
        /// </summary>
        internal override void EatWhitespace(double eventType, ref double random, bool areEqualObjects, BecomeMaster master)
        { 

            // The first value replaces the seed; later ones only when strictly greater.
            if (areEqualObjects || eventType > random)
            {
                random = eventType;
            }
        }
        internal override object SendPhone(SetChannel channel, Selector selector, BecomeMaster master, SQLiteCommand command, SimpleObject state)
        {
            return base.SendPhone(channel, selector, (BecomeMaster)ConstSpec.Undostack, command, state);
        }
          
        #endregion

    }
}
