using System;

#if (MONOMAC || MACCATALYST)
using nfloat=System.nfloat;
#elif (WINDOWS_PHONE_81)
using array=System.Collections.Generic.List<object>;
using IList=System.Collections.Generic.List<object>;
using NameTable=System.String;
using IXmlNamespaceResolver=FlexCel.Core.TIgnoreNamespaces;
using IDataReader=System.Reflection.IDataReader;
using Monitor=FlexCel.Core.TMonitor;
#endif

namespace FlexCel.Core
{
    #region firstchance

    internal sealed class ServiceImage: OperatorType
    {
        internal static readonly ServiceImage BodyExpression = new ServiceImage();
        private ServiceImage()
            : base(2)
        {
        }
        internal override LeafSkip RemoteUrl { get => LeafSkip.PendingWaits; }


        internal override object FocusItem(FieldAccessor ParseConfig, SuperClassA ActualPropertyName, EndArgSym Header, FakeProcessor pMyParent, ConvCast Cursor)
        {
            object[] prefixkeys = new object[] { string.Empty, string.Empty };

            return SendIntroCard(ParseConfig, ActualPropertyName, pMyParent, Cursor, 2, ref prefixkeys, new ResourceTypeIs[] { ResourceTypeIs.SnapshotsRate, ResourceTypeIs.SnapshotsRate }, false);
        }

        protected override object ParseRuntime(SuperClassA Analysis, object[] GetWithValue)
        {
            return InPlaceControl.TestPlugins(GetWithValue[0]) + InPlaceControl.TestPlugins(GetWithValue[1]);
        }
    }

    #endregion
}
