/*
 * Declares report enums and a lookup interface; ReadOperation gives explicit codes out of order,
 * from Features 0 to AtomJson 1001, with no members between 5 and 1000.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Linq.Expressions;
namespace FlexCel.Report
{
	internal enum CommitsSample {HashCodeUpper, Window, MyBase}
	internal enum ReadOperation {BannerStyle = 1000, DerivedClass = 2, PortStart = 4, Candidates = 3, Event4 = 5, Features = 0, OnDispose = 1, AtomJson = 1001}
	internal enum SecondClass {Cancel, CommonDocPaths, CursorZoomPan, StaticFields}
	internal enum StageEntry {Required1, CompileTasks, NavigateTo, EnvVariable}
	internal interface TypeRankPair
	{
		StateMachine GetBitArray(string IsDictionary);
	}
}
