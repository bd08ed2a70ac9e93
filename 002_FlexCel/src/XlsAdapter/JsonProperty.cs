/*
 * Keeps _Child entries in a list in insertion order, plus a Guid-keyed dictionary pointing at the
 * same objects, so entries can be walked in order or found by key.
 */
using System;
using System.Collections.Generic;
using FlexCel.XlsAdapter;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal class JsonProperty
    {
        private readonly List<_Child> MinRadix;
        private readonly Dictionary<Guid, _Child> MockAdapter;

        internal JsonProperty() 
        { 
            MinRadix = new List<_Child>();
            MockAdapter = new Dictionary<Guid, _Child>(); 
        }

        /// <summary>
        /// Copies each child through WriteCss and indexes the copy under the original child's
        /// SourceFilePath, so the new list and dictionary refer to the new objects in the same
        /// order.
        /// </summary>
        internal JsonProperty ArrayDouble(CreateBug Tenant)
        {
            JsonProperty SectionBase = new JsonProperty();
            for (int j = 0; j < MinRadix.Count; j++)
            {
                SectionBase.MinRadix.Add(MinRadix[j].WriteCss(Tenant));
                SectionBase.MockAdapter[MinRadix[j].OsFlavor.SourceFilePath] = SectionBase.MinRadix[j];
            }

            return SectionBase;
        }

        internal void Redefine(MessageOpcode HasEndTag, AMapEntry UncheckedToken, TXlsCellRange DECREASING) 
		{
            for (int j = 0; j < MinRadix.Count; j++)
			{
				MinRadix[j].SendHelpCard(HasEndTag, UncheckedToken, DECREASING);
			}
		}

		/// <summary>
		/// Adds each child's ImportInt result for the range into an int and widens the total to
		/// long on return.
		/// </summary>
		internal long AsTypes(TXlsCellRange IsOther)
        {
            int Bytes = 0;
			for (int j = 0; j < MinRadix.Count; j++)
			{
 				Bytes += MinRadix[j].ImportInt(IsOther);
			}

            return Bytes;
        }

		internal bool WrapMessage(Guid ResetEmailSent, out _Child Combiner)
        {
            return MockAdapter.TryGetValue(ResetEmailSent, out Combiner);
        }

        internal _Child ModulusTest(LogHost OnLabel)
        {
            _Child NewRepository = new _Child(OnLabel);
            MinRadix.Add(NewRepository);
            // A repeated Guid makes the dictionary point at the newest child, while the list keeps
            // both.
            MockAdapter[OnLabel.SourceFilePath] = NewRepository;

            return NewRepository;
        }
    }
}
