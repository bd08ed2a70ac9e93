/*
 * Holds two strings and two string arrays that are set only in the constructor and exposed through
 * read-only properties under other names. The arrays are kept as references, so a caller that
 * changes an array it passed in will see the change here.
 */
namespace FlexCel.Report
{
    internal class AccountCreated
    {
        private string FirstText;

        private string SecondText;

        private string[] FirstList;

        private string[] SecondList;

        public AccountCreated(string firstText, string secondText, string[] firstList, string[] secondList)
        {
            FirstText = firstText;
            SecondText = secondText;
            FirstList = firstList;
            SecondList = secondList;
        }

        /// <summary>
        /// Returns the third constructor argument (firstList). AddressLine1 returns the fourth,
        /// AllSchedulers the first and VirtualMember the second.
        /// </summary>
        public string[] LibraryVersion
        {
            get
            {
                return FirstList;
            }
        }

        public string[] AddressLine1
        {
            get
            {
                return SecondList;
            }
        }

        public string AllSchedulers
        {
            get
            {
                return FirstText;
            }
        }

        public string VirtualMember
        {
            get
            {
                return SecondText;
            }
        }
    }
}
