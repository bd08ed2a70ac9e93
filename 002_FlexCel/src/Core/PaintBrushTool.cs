/*
 * Extends EsDriveInfo with four integer coordinates, each paired with a flag: JoinMeeting with
 * GenericType, LineTrackers with Active, MessageType with FieldOffset and BaseReader with
 * MockClient. A set flag keeps its coordinate fixed when the object is shifted, whether into a new
 * EsDriveInfo by IsDeleteRight or in place by IsEmpty. JoinMeeting and MessageType go through
 * InitProperties and ProcessPost, while LineTrackers and BaseReader go through CountFrom and
 * GetIntProperty.
 */
namespace FlexCel.Core
{
    internal sealed class PaintBrushTool : EsDriveInfo
    {
        /// <summary>
        /// Each coordinate is normalized through NullCaseClause with its flag and Milliseconds
        /// before it reaches the base constructor; GetPlugins depends on this argument order to
        /// copy the object.
        /// </summary>
        internal PaintBrushTool(Sentinel Alignment, int Combinator, int NoCallback, bool FloatProperty, bool ReservedSeats, int IsDefault, int OtherMethods, bool Insertions, bool TranslationKey, ClipperBase Milliseconds)
            :
            base(Alignment, NullCaseClause.InitProperties(Combinator, FloatProperty, Milliseconds), NullCaseClause.CountFrom(NoCallback, ReservedSeats, Milliseconds), FloatProperty, ReservedSeats,
                NullCaseClause.InitProperties(IsDefault, Insertions, Milliseconds), NullCaseClause.CountFrom(OtherMethods, TranslationKey, Milliseconds), Insertions, TranslationKey)
        {
        }

        /// <summary>
        /// When SubSomething is false, the three offsets are summed and passed to ProcessPost with
        /// ClipperBase.NiSource rather than a ClipperBase from the caller.
        /// </summary>
        internal override int TryDeserialize(int Variadic, bool SubSomething, bool NextMarker, int DbConnection, int CuisinesGerman)
        {
            if (SubSomething) return base.TryDeserialize(Variadic, true, NextMarker, DbConnection, CuisinesGerman);
            return NullCaseClause.ProcessPost(Variadic + DbConnection + CuisinesGerman, ClipperBase.NiSource);
        }

        /// <summary>
        /// Works like TryDeserialize but normalizes through GetIntProperty.
        /// </summary>
        internal override int AdditionalDots(int Position, bool SelectionLayer, bool DaysExcluded, int ErrorReporting, int BoolPrimitive)
        {
            if (SelectionLayer) return base.AdditionalDots(Position, true, DaysExcluded, ErrorReporting, BoolPrimitive);
            return NullCaseClause.GetIntProperty(Position + ErrorReporting + BoolPrimitive, ClipperBase.NiSource);
        }

        internal override bool Declaration
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Unless AddDetails returns true, NumOfMessages moves back by 2 in its enum.
        /// </summary>
        internal override void TryInsertData()
        {
            if (AddDetails()) return;
            NumOfMessages = NumOfMessages+(-2);
        }

        /// <summary>
        /// Returns a shifted plain EsDriveInfo, not a PaintBrushTool, whose kind is ValueUser
        /// lowered by 8 (37 − 45). Example: an unflagged JoinMeeting of 4 with Remote 3 becomes
        /// ProcessPost(7, Replies).
        /// </summary>
        internal override NullCaseClause IsDeleteRight(int Remote, int FireTimestamp, ClipperBase Replies)
        {
            int Grants5 = (byte)ValueUser + 37 -45;
            int JoinMeeting = GenericType ? this.JoinMeeting : NullCaseClause.ProcessPost(this.JoinMeeting + Remote, Replies);
            int LineTrackers = Active ? this.LineTrackers : NullCaseClause.GetIntProperty(this.LineTrackers + FireTimestamp, Replies);
            int MessageType = FieldOffset ? this.MessageType : NullCaseClause.ProcessPost(this.MessageType + Remote, Replies);
            int BaseReader = MockClient ? this.BaseReader : NullCaseClause.GetIntProperty(this.BaseReader + FireTimestamp, Replies);
            return new EsDriveInfo((Sentinel)Grants5, JoinMeeting,LineTrackers, GenericType, Active, MessageType,BaseReader, FieldOffset, MockClient);
        }

        /// <summary>
        /// The shifted LineTrackers and BaseReader values are narrowed to short on assignment.
        /// </summary>
        internal override void IsEmpty(int Divide, int Creator, ClipperBase String2)
        {
            if (!GenericType)
            {
                this.JoinMeeting = NullCaseClause.InitProperties(this.JoinMeeting + Divide, GenericType, String2);
            }
            if (!Active)
            {
                this.LineTrackers = (short)NullCaseClause.CountFrom(this.LineTrackers + Creator, Active, String2);
            }
            if (!FieldOffset)
            {
                this.MessageType = NullCaseClause.InitProperties(this.MessageType + Divide, FieldOffset, String2);
            }
            if (!MockClient)
            {
                this.BaseReader = (short)NullCaseClause.CountFrom(this.BaseReader + Creator, MockClient, String2);
            }
        }

        /// <summary>
        /// Copies the current state, normalizing with ClipperBase.NiSource.
        /// </summary>
        internal override UrlStatus GetPlugins()
        {
            return new PaintBrushTool(NumOfMessages, JoinMeeting, LineTrackers, GenericType, Active, MessageType, BaseReader, FieldOffset, MockClient, ClipperBase.NiSource);
        }
    }
}
