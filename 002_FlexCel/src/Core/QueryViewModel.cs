/*
 * MappingEngine is implicitly 0, Lookup62 is -1, EmptyDefaults 1, TextEffects 2.
 */
using FlexCel.Report;

namespace FlexCel.Core

{
    internal enum QueryViewModel
    {
        MappingEngine,
        Lookup62 = -1,
        EmptyDefaults = 1,
        TextEffects,
    }
}
