/*
 * Declares an internal enum of four constants valued 0 to 3.
 */
#pragma warning disable 1591

namespace FlexCel.Report
{
    internal enum RopeTextReader
    {
        TfPos3 = 0, PathToken = 1, Repository = 2,
        ImageIdField = 3,
    }
}
