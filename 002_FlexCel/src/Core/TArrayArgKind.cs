namespace FlexCel.Core
{
    /// <summary>
    /// The kind each argument of a function that takes arrays is read as: a sub-test, int, double, string, bool,
    /// any value, or a string[,].
    /// </summary>
    internal enum TArrayArgKind
    {
        AwaitingStx, 
        TreeNodes, 
        MethodFilter, 
        OffParent, 
        TokenString, 
        LoadedState, 
        Navigators,

        // The same kinds under the names the function tokens of the parser pass them by.
        Correct = AwaitingStx,
        OVERRIDE = TreeNodes,
        HttpPortJson = OffParent,
        Brtrue = TokenString,
        SnSectionHdr = LoadedState,
        IdGenerator = Navigators,
    }
}
