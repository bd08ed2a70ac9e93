/*
 * Groups up to five optional record objects and a Wrapper collection, and handles them in three
 * matched pairs. LogReplyError sums GetLookupName for exactly the records OnNavigatedTo passes to
 * ReadMethod. RenderZoomIn pairs with ResumeFrom over a smaller subset, and RemoveNodes pairs with
 * GetCalendar over Replayed and the Wrapper entries. NameProperty and HTBOTTOMRIGHT take part only
 * when Coefficient is set, and IntoAttribute only when ADouble is true. InitialStart and Replayed
 * take part whenever present. WrapperTest builds a duplicate, and InformToken empties the holder
 * for reuse.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class HostBuilder
    {
        internal VaryByAdded NameProperty;
        internal ByteConstant InitialStart;
        internal TraceLog HTBOTTOMRIGHT;
        internal TimerMessage IntoAttribute;
        internal RoutingState Replayed;
        internal FlexCel.Core.Wrapper TimesAssign;
        /// <summary>
        /// TimesAssign starts non-null. RemoveNodes and GetCalendar rely on this, since they index
        /// it without a null check.
        /// </summary>
        internal HostBuilder()
        {
            TimesAssign = new FlexCel.Core.Wrapper();
        }

        /// <summary>
        /// Drops the five record references but keeps the Wrapper object. It empties the Wrapper
        /// with OnBeginClose, so later loops still find a collection.
        /// </summary>
        internal void InformToken()
        {
            NameProperty = null;
            InitialStart = null;
            HTBOTTOMRIGHT = null;
            IntoAttribute = null;
            Replayed = null;
            TimesAssign.OnBeginClose();
        }

        /// <summary>
        /// A null source gives an empty holder with a fresh Wrapper. Otherwise each record field is
        /// passed with FactoryFilter to ContinueType.AddDelegate and cast back to its own type, and
        /// the Wrapper comes from CurrentSearch1.
        /// </summary>
        internal static HostBuilder WrapperTest(HostBuilder RelativeDir1, SampleDialog FactoryFilter)
        {
            HostBuilder nhc = new HostBuilder();

            if (RelativeDir1 != null)
            {
                nhc.NameProperty = (VaryByAdded)ContinueType.AddDelegate(RelativeDir1.NameProperty, FactoryFilter);
                nhc.InitialStart = (ByteConstant)ContinueType.AddDelegate(RelativeDir1.InitialStart, FactoryFilter);
                nhc.HTBOTTOMRIGHT = (TraceLog)ContinueType.AddDelegate(RelativeDir1.HTBOTTOMRIGHT, FactoryFilter);
                nhc.IntoAttribute = (TimerMessage)ContinueType.AddDelegate(RelativeDir1.IntoAttribute, FactoryFilter);
                nhc.Replayed = (RoutingState)ContinueType.AddDelegate(RelativeDir1.Replayed, FactoryFilter);
                nhc.TimesAssign = RelativeDir1.TimesAssign.CurrentSearch1();
            }
            return nhc;
        }

        /// <summary>
        /// The conditions here must match OnNavigatedTo term for term. For example, with only
        /// InitialStart present, the sum is InitialStart's figure alone. Checked addition throws
        /// OverflowException on int overflow.
        /// </summary>
        internal int LogReplyError()
        {
            int Rv = 0;

            if (NameProperty != null && NameProperty.Coefficient)
                Rv = checked(Rv + NameProperty.GetLookupName());

            if (InitialStart != null)
                Rv = checked(Rv + InitialStart.GetLookupName());

            if (HTBOTTOMRIGHT != null && HTBOTTOMRIGHT.Coefficient)
                Rv = checked(Rv + HTBOTTOMRIGHT.GetLookupName());

            if (IntoAttribute != null && IntoAttribute.ADouble)
                Rv = checked(Rv + IntoAttribute.GetLookupName());

            return Rv;
        }

        /// <summary>
        /// Same sum restricted to NameProperty and IntoAttribute, under the same conditions that
        /// ResumeFrom uses.
        /// </summary>
        internal int RenderZoomIn()
        {
            int Rv = 0;

            if (NameProperty != null && NameProperty.Coefficient)
                Rv = checked(Rv + NameProperty.GetLookupName());

            if (IntoAttribute != null && IntoAttribute.ADouble)
                Rv = checked(Rv + IntoAttribute.GetLookupName());

            return Rv;
        }

        /// <summary>
        /// Adds Replayed's figure to LabelStatement.ToPixbuf of each of the ResultUrl Wrapper
        /// entries, matching the items GetCalendar handles.
        /// </summary>
        internal int RemoveNodes()
        {
            int Rv = 0;

            if (Replayed != null)
                Rv = checked(Rv + Replayed.GetLookupName());

            for (int i = 0; i < TimesAssign.ResultUrl; i++)
                Rv = checked(Rv + LabelStatement.ToPixbuf(TimesAssign[i]));

            return Rv;
        }

        internal void OnNavigatedTo(ComponentDTO es, OutputBehavior aggregatorValue)
        {
            if (NameProperty != null && NameProperty.Coefficient)
                NameProperty.ReadMethod(es, aggregatorValue, 0);

            if (InitialStart != null)
                InitialStart.ReadMethod(es, aggregatorValue, 0);

            if (HTBOTTOMRIGHT != null && HTBOTTOMRIGHT.Coefficient)
                HTBOTTOMRIGHT.ReadMethod(es, aggregatorValue, 0);

            if (IntoAttribute != null && IntoAttribute.ADouble)
                IntoAttribute.ReadMethod(es, aggregatorValue, 0);
        }

        internal void ResumeFrom(ComponentDTO Proto, OutputBehavior Disposition)
        {
            if (NameProperty != null && NameProperty.Coefficient)
                NameProperty.ReadMethod(Proto, Disposition, 0);

            if (IntoAttribute != null && IntoAttribute.ADouble)
                IntoAttribute.ReadMethod(Proto, Disposition, 0);
        }

        internal void GetCalendar(ComponentDTO Kind, OutputBehavior Column)
        {
            if (Replayed != null)
                Replayed.ReadMethod(Kind, Column, 0);

            for (int i = 0; i < TimesAssign.ResultUrl; i++)
                LabelStatement.NullSafeEquals(Kind, TimesAssign[i]);
        }
    }
}
