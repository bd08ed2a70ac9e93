/*
 * IsCheckIntent builds a copy, taking SubDelimeters from its StackAnalysis and keeping a null one
 * as null.
 */
namespace FlexCel.XlsAdapter
{
    internal class ReplaySettings
    {
        internal PathIsSlash SubDelimeters;
        internal string Granted;

        internal ReplaySettings IsCheckIntent()
        {
            var Result = new ReplaySettings();

            if (SubDelimeters != null) Result.SubDelimeters = SubDelimeters.StackAnalysis();
            Result.Granted = Granted;
            return Result;
        }

    }
}
