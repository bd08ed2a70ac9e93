namespace FlexCel.Core
{
    /// <summary>
    /// Pairs an ArgModel with a ComplexItem so both can be passed around as one value.
    /// </summary>
    internal struct MvxConsoleView
    {
        public ArgModel Constructor;

        public ComplexItem AssessorInfo;

        public MvxConsoleView(ArgModel constructor, ComplexItem assessorInfo)
        {
            this.Constructor = constructor;
            this.AssessorInfo = assessorInfo;
        }
    }
}
