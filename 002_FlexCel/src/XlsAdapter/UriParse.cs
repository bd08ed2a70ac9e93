/*
 * SecondChrome wraps a string whose first character may be a control code below 10. Wrapping is an
 * index-checked list of them: each Wrapping accessor returns false or an empty string for an index
 * outside the list instead of throwing. ConditionType only holds three integers.
 */
using System.IO;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class SecondChrome
    {
        readonly string BInheritHandle;
        internal SecondChrome(string Humidity)
        {
            BInheritHandle = Humidity;
        }

        /// <summary>
        /// True only for a one-character string whose character code is 0 or 2.
        /// </summary>
        internal bool AsyncContinue()
        {
            if (BInheritHandle == null || BInheritHandle.Length != 1) return false;
            return BInheritHandle[0] == 2 || BInheritHandle[0] == 0;
        }

        /// <summary>
        /// True when the string starts with character code 1 followed by a colon.
        /// </summary>
        internal bool AddPartCommand()
        {
            if (BInheritHandle == null || BInheritHandle.Length < 2) return false;
            return BInheritHandle[0] == 1 && BInheritHandle[1] == ':';
        }

        internal string ParameterNames()
        {
            if (string.IsNullOrEmpty(BInheritHandle)) return "";
            if (BInheritHandle[0] < 10) return BInheritHandle.Substring(1);
            return BInheritHandle;
        }

        /// <summary>
        /// File name without folder or extension, taken after the control character is stripped;
        /// the example above yields "book", and strings of length 0 or 1 give "".
        /// </summary>
        internal string TestPullAll()
        {
            if (BInheritHandle == null || BInheritHandle.Length <= 1) return "";
            return Path.GetFileNameWithoutExtension(ParameterNames());
        }
    }

    internal class Wrapping : List<SecondChrome>
    {

        private bool GetTestPlans(int SitePrecedence)
        {
            return (SitePrecedence >= 0 && SitePrecedence < Count);
        }

        internal bool FetchDBRefAs(int ThreadPoolType)
        {
            if (!GetTestPlans(ThreadPoolType)) return false;

            return this[ThreadPoolType].AddPartCommand();
        }

        internal bool PrintCharacter(int EqualsKeyword)
        {
            if (!GetTestPlans(EqualsKeyword)) return false;

            return this[EqualsKeyword].AsyncContinue();
        }

        internal string BehaviorFor(int Listeners)
        {
            if (!GetTestPlans(Listeners)) return "";

            return this[Listeners].ParameterNames();
        }

        internal string GetLocalCount(int Footer)
        {
            if (!GetTestPlans(Footer)) return "";

            return this[Footer].TestPullAll();
        }
    }

    internal class ConditionType
    {
        public ConditionType() { }
        public int AbStreams, AllUpper, InitObj;
    }
}
