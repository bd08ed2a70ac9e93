namespace FlexCel.Render
{
    /// <summary>
    /// Contains information about a single line that needs to be drawn on an Excel Sheet.
    /// </summary>
    internal class LineStringData
    {
        /// <summary>
        /// Data for one line to be drawn on a sheet, set once in the constructor.
        /// </summary>
        internal int StackLocations;
        internal int Behavior;
        internal string Common;
        internal string TheTuple;
        internal bool Pluralizer;
        internal THtmlImageFormat Pause;

        internal LineStringData(int openMethods, int noCallback, string typeIsArray, bool newToken, THtmlImageFormat removeAccessor, string dataPath)
        {
            this.StackLocations = openMethods;
            this.Behavior = noCallback;
            this.Common = typeIsArray;
            this.Pluralizer = newToken;
            this.Pause = removeAccessor;
            this.TheTuple = dataPath;
        }

    }


}
