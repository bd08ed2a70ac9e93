namespace FlexCel.Core
{
    /// <summary>
    /// The kind each argument of a function that takes arrays is read as: a sub-test, int, double, string, bool,
    /// any value, or a string[,].
    /// </summary>
    internal enum TypeMapMapper
    {
        AwaitingStx, 
        TreeNodes, 
        MethodFilter, 
        OffParent, 
        TokenString, 
        LoadedState, 
        Navigators,
    }
}
