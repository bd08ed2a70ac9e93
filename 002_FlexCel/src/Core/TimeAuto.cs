using FlexCel.Core;

namespace FlexCel.Core
{
    internal class TimeAuto : JaggedArray
    {
        /// <summary>
        /// Passes 0, true and false as fixed extra settings to the base.
        /// </summary>
        internal TimeAuto(int AddressType, FieldGetter TargetFolder, FragmentData XmlNamespace) : base(AddressType, TargetFolder, XmlNamespace, 0, true, false) { }


        internal override object BindInvoke(AllQualifier Endpoints, BindResult QueryCompleted, LazyBsonArray HttpMethod, Friend TenantName, VersionInfo DrawChart)
        {
            // Always passes MappingStore in place of the caller's HttpMethod.
            return ShouldHandle(Endpoints, QueryCompleted, RegisterAbout.MappingStore, TenantName, DrawChart, true);
        }
    }
}
