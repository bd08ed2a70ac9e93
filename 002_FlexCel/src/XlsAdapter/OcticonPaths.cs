/*
 * Holds a name string, an array of AsyncAction entries and a ThreadScope; TestMinKey builds a copy
 * whose array is a new one filled with IsDims copies of each entry.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <exclude/>
		internal class OcticonPaths
        {
            internal string AssignRole;
            internal AsyncAction[] FloatingWindow;
            public ThreadScope Lookup36;
            internal void CreateWith(Customer Underscores)
            {
                // Lookup36 is passed by reference, so CtorNullType can replace the field itself.
                ThreadScope.CtorNullType(ref Lookup36, Underscores);
            }

            internal OcticonPaths TestMinKey()
            {
                OcticonPaths Nyasaland = new OcticonPaths();
                Nyasaland.AssignRole = AssignRole;
                // The copy's Lookup36 comes from ThreadScope.EditHsl rather than from assigning
                // the field directly.
                Nyasaland.Lookup36 = ThreadScope.EditHsl(Lookup36);
                if (this.FloatingWindow != null)
                {
                    Nyasaland.FloatingWindow = new AsyncAction[FloatingWindow.Length];
                    for (int NotAFunction = 0; NotAFunction < FloatingWindow.Length; NotAFunction = checked(NotAFunction + 1))
                    {
                        Nyasaland.FloatingWindow[NotAFunction] = FloatingWindow[NotAFunction].IsDims();
                    }
                }
                return Nyasaland;
            }
        }
}
