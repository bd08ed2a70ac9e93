/*
 * Passes every constructor argument unchanged to the Linq table state base and adds no behavior of
 * its own.
 */
using System.Linq;

namespace FlexCel.Report
{
    internal class Input2<T>: TLinqDataTableState<T>
	{
        public Input2(VirtualDataTable LineStrings, IQueryable<T> TargetElement, TLinqFieldDefinitions<T> RequestCountry, string[] TraceOutput, string SecurePassword, TMasterDetailLink[] NumJobsFired, TSplitLink Repository)
			: base(LineStrings, TargetElement, RequestCountry, TraceOutput, SecurePassword, NumJobsFired, Repository)
		{
		}
	}
}
