/*
 * Counts how many integer positions fall in an inclusive window: the upper end is the argument
 * minus one, capped by a stored bound, and the lower end is another stored bound.
 */
namespace FlexCel.Render
{
    internal class MouseLLHook
    {
        internal int Uimanager;
        internal int DefaultCharSet;
        internal int ClrTypes;
        internal int AcceptLanguage;

        internal MouseLLHook(int StartDate, int Repository, int SmtpPassword, int ContextType)
        {
            Uimanager = StartDate;
            DefaultCharSet = Repository;
            ClrTypes = SmtpPassword;
            AcceptLanguage = ContextType;
        }

        internal int VariadicArgs3a(int ReplaceBanner)
        {
            return System.Math.Min(DefaultCharSet, ReplaceBanner - 1);
        }
        internal int TestMinusOne(int TypeInstance)
        {
            return System.Math.Min(AcceptLanguage, TypeInstance - 1);
        }

        /// <summary>
        /// Example: with Uimanager 2, DefaultCharSet 10 and AThing 5, CH is min(10, 4) = 4, so the
        /// result is 4 - 2 + 1 = 3. If CH falls below Uimanager, the result is 0.
        /// </summary>
        internal int FatalTest(int AThing)
        {
            int CH = VariadicArgs3a(AThing);
            if (CH >= Uimanager) return CH - Uimanager + 1;
            return 0;
        }

        /// <summary>
        /// Does the same count on the other pair of bounds, with AcceptLanguage as the cap and
        /// ClrTypes as the lower end.
        /// </summary>
        internal int ListUsers(int NotIncluded)
        {
            int CH = TestMinusOne(NotIncluded);
            if (CH >= ClrTypes) return CH - ClrTypes + 1;
            return 0;
        }



    }
}
