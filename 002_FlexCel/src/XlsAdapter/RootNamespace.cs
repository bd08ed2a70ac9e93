/*
 * Exposes four long properties over an HttpSend, each reading through WriteXml and writing through
 * ProcessPost with a fixed argument of 0, 4, 8 or 12.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class RootNamespace : HttpSend
    {
        #region Constructors
        internal RootNamespace(int OptionKeyword, byte[] FontWeight, GenericContext SelectedItem) : base(OptionKeyword, FontWeight, SelectedItem){}

        #endregion

        #region PropertyFile
        /// <summary>
        /// Getter and setter must pass the same argument; the four properties use distinct
        /// arguments 4 apart, so a new property needs one that does not collide with these.
        /// </summary>
        internal long TestProperty1
        {
            get { return WriteXml(0); }
            set { ProcessPost(0, value); }
        }

        internal long AllNames
        {
            get { return WriteXml(4); }
            set { ProcessPost(4, value); }
        }

        internal long JobGroup
        {
            get { return WriteXml(8); }
            set { ProcessPost(8, value); }
        }

        internal long ShowBaseTypes
        {
            get { return WriteXml(12); }
            set { ProcessPost(12, value); }
        }

        #endregion
    }

}
