/*
 * Adds nothing to ConsoleLogger; only forwards the parser to its base.
 */
using System.Data.SqlTypes;

namespace FlexCel.XlsAdapter
{
 internal class StubConnection : ConsoleLogger
 {

  internal StubConnection(IntParser PhysicalPaths)
   : base(PhysicalPaths)
  {
  }
 }
}
