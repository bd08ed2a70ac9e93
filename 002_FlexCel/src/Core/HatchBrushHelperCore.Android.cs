/*
 * Keeps a begin line and the given IndexEventArgs array, both in readonly fields set once.
 */
namespace FlexCel.Core
{
	internal class DatabaseRunner
	{
		public readonly int BeginLine;
		public readonly IndexEventArgs[] Precedence;

		public DatabaseRunner(int iBeginLine, IndexEventArgs[] iPrecedence)
		{
			Precedence = iPrecedence;
			BeginLine = iBeginLine;
		}
	}
}
