/*
 * Token holding a compile context and an integer. Test2Keys replaces the context on this same
 * instance and returns it rather than a copy. Two tokens are equal only when the base check
 * passes, the contexts are the same under != and ColonRole matches.
 */
using FlexCel.Core;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
	/// <summary>
	/// This class is not part of the public API. It can change or be removed without notice.
	/// </summary>
	internal class SampleSignaler: InvertType
	{
        private CompileContext InlineI;
        internal int ColonRole;

        internal SampleSignaler(CompileContext SubjectFormat, int Formats)
            : base(0)
		{
            InlineI = SubjectFormat;
            ColonRole = Formats;
		}

        internal override EqualValidator Test2Keys(CompileContext ShowModifiers, TPowerToken OriginalName)
        {
            // Mutates in place, so every holder of this instance sees the new context.
            InlineI = ShowModifiers;
            return this;
        }

        internal override CompileContext TextMarkers
		{
			get
			{
				return InlineI;
			}
		}

        internal override bool SetResetPeriod(EqualValidator HasCookies) {
            if (!base.SetResetPeriod(HasCookies)) return false;
            SampleSignaler x = HasCookies as SampleSignaler;
            if (x == null) return false;

            if (x.InlineI != InlineI)  return false;
            if (ColonRole != x.ColonRole) return false;

            return true;
        }
    }
}
