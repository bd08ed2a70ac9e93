/*
 * Collects PowerSetting items and writes them as one PDF array. MatchLdloca asks each item for its
 * number through TestClone, lists the numbers together with Members' own entries and returns the
 * array text. TestAddToSet then has each item write itself. MatchLdloca has to run first, because
 * an item such as NodeType only gets the number its body is written under inside TestClone.
 */
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds a list of items that are written as a pdf array.
    /// </summary>
    /// 
    internal class IntRect
    {
        #region Attributes
        private List<PowerSetting> ReturnType;
        #endregion

        #region Constructors
        internal IntRect()
        {
            ReturnType = new List<PowerSetting>();
        }
        #endregion


        private int AsBsonSymbol
        {
            get { return ReturnType.Count; }
        }

        /// <summary>
        /// True when items are present; otherwise IsDebugging.ArrayUInt decides.
        /// </summary>
        internal bool IntConst(CodeWScope IsDebugging, int WhenExpression, int IsUnix)
        {
            if (AsBsonSymbol > 0) return true;
            return IsDebugging.ArrayUInt(WhenExpression, IsUnix);
        }

        internal string MatchLdloca(PartialInvoker JumpOrigins, StartReader TypeUnderTest, CodeWScope Members, int ShowSelection, int LastYYValue)
        {
            StringBuilder IsBsonSymbol = new StringBuilder();
            for (int i = 0, Count = AsBsonSymbol; i < Count; i++)
            {
                // The numbers are listed in insertion order, separated by single spaces.
                int p = ReturnType[i].TestClone(TypeUnderTest);
                if (i > 0) IsBsonSymbol.Append(" ");
                IsBsonSymbol.Append(ExitStatement.CompareUnary(p));
            }

            string s = Members.GetStringValue(JumpOrigins, TypeUnderTest, ShowSelection, LastYYValue);
            if (s.Length > 0)
            {
                IsBsonSymbol.Append(" ");
                IsBsonSymbol.Append(s);
            }

            // With no items and no entries from Members, nothing is written, not even empty
            // brackets.
            if (IsBsonSymbol.Length == 0) return string.Empty;

            return HttpParameter.TestEqual(TPdfToken.OpenArray) + IsBsonSymbol.ToString() + HttpParameter.TestEqual(TPdfToken.CloseArray);

        }

        /// <summary>
        /// Writes each item in the same order in which MatchLdloca listed them.
        /// </summary>
        internal void TestAddToSet(PartialInvoker SerializerType, StartReader IsChildContext, NoneClass OutputCount)
        {
            for (int i = 0, Count = AsBsonSymbol; i < Count; i++)
            {
                ReturnType[i].TestQueryNin(SerializerType, IsChildContext, OutputCount);
            }
        }

        internal void TestAverage(PowerSetting JobGroup)
        {
            ReturnType.Add(JobGroup);
        }




    }
}
