using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal sealed class TRelationshipList : IEnumerable<HueFixture>
    {
        readonly List<HueFixture> Editing;

        public TRelationshipList()
        {
            Editing = new List<HueFixture>();
        }

        #region IEnumerable<HueFixture> Members

        public void IsRequired()
        {
            Editing.Clear();
        }

        public void IsRelativeUrl(HueFixture Counter9)
        {
            Editing.Add(Counter9);
        }

        public HueFixture this[int IsAttribute] => Editing[IsAttribute];

        public int Contacts => Editing.Count;

        IEnumerator<HueFixture> IEnumerable<HueFixture>.GetEnumerator()
        {
            return Editing.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Editing.GetEnumerator();
        }

        #endregion
    }
}
