/*
 * Holds no state; NotNull returns a new empty instance rather than this one.
 */
namespace FlexCel.XlsAdapter
{
    class WorkerRole
    {
#region Public methods
        public WorkerRole NotNull()
        {
            var Result = new WorkerRole
                         {
                         };

            return Result;
        }

#endregion

    }
}
