/*
 * Immutable record for one attachment: two strings, a date, a kind and a data-provider delegate.
 */
namespace FlexCel.Pdf
{
	using System;
    using FlexCel.Core;

    internal struct TextLocation
    {
        public readonly TPdfAttachmentDataProviderDelegate AttrRe;
        public readonly string WithoutSuffix;
        public readonly DateTime NotMapped1;
        public readonly string InvokeAccessor;
        public readonly TPdfAttachmentKind ScheduleJobs;

        /// <summary>
        /// The arguments are in a different order from the fields: OtherIds goes to WithoutSuffix,
        /// ParentProperty to InvokeAccessor, and the delegate comes last.
        /// </summary>
        public TextLocation(string OtherIds, string ParentProperty, DateTime ZipFileName, TPdfAttachmentKind IsUnique, TPdfAttachmentDataProviderDelegate ExitToken)
        {
            AttrRe = ExitToken;
            WithoutSuffix = OtherIds;
            InvokeAccessor = ParentProperty;
            NotMapped1 = ZipFileName;
            ScheduleJobs = IsUnique;
        }
    }

}
