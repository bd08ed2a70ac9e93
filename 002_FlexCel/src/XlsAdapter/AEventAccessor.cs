using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
    /// Holds an id and the data needed to build a <see cref="ClassType"/>.
	/// </summary>
	internal class AEventAccessor
	{
        internal uint CharacterUpper;
        internal WeeklyCalendar Calltype;

        internal ClassType TestColor(MailService ErrorMessages)
        {
            return new ClassType(CharacterUpper, Calltype.ShortenName(ErrorMessages));
        }
	}
}
