/*
 * Reuses InPlaceControl unchanged, only declaring both tagger interfaces.
 */
namespace FlexCel.Pdf
{
    internal class LeafUnion : InPlaceControl, IPdfTeardownTagger, IPdfTagger
    {
        /// <summary>
        /// Forwards all three arguments unchanged to the base constructor.
        /// </summary>
        public LeafUnion(ModuleWriter moduleWriter, ActivityDay activityDay, DerivedPerson derivedPerson) : base(moduleWriter, activityDay, derivedPerson) { }
    }
}
