/*
 * A record of seventeen readonly values set once in the constructor: six integers, five strings,
 * two flags, a size, a point, a rectangle and an HTML image format. MvxApplicable stores these in
 * arrays by key.
 */
namespace FlexCel.Render
{
	internal class PersonError
	{
		internal readonly int StatsLock;
		internal readonly int NonSmoke;
		internal readonly int EnabledName;
		internal readonly int Label3;
		internal readonly string MaxFileAge;
		internal readonly int RouteFactory;
		internal readonly bool CorType;
		internal readonly bool SyncLock;
        internal readonly FlexCel.Core.TUISize Secondary;
        internal readonly FlexCel.Core.TUIRectangle HalfDown;
        internal readonly FlexCel.Core.TPointF YOffsetBasis;
        internal readonly string RemoveMethod;
		internal readonly string Figures;
		internal readonly string Worker;
		internal readonly int TheLogger;
		internal readonly THtmlImageFormat RemotePath;
		internal readonly string ExecutingTask;


		/// <summary>
		/// Parameter order differs from field order. The eighth argument fills RouteFactory, and
		/// the point comes before the rectangle, so check positions when writing a call.
		/// </summary>
		internal PersonError(int ThreadName, int ExtentWidth, int DeviceInfo, int DisposeCalled, string HasVariables, bool HttpNotFound, bool IsSilhouette, int SkipDbVerify, FlexCel.Core.TUISize SourceIds, FlexCel.Core.TPointF BaseMarkTask, FlexCel.Core.TUIRectangle ModuleType, string SymMethod, string TimeoutDefault, string TypeUnderTest, int FilePattern, THtmlImageFormat IsRecording, string IsInCallback)
		{
			StatsLock = ThreadName;
			NonSmoke = ExtentWidth;
			EnabledName = DeviceInfo;
			Label3 = DisposeCalled;
			MaxFileAge = HasVariables;
			CorType = HttpNotFound;
			SyncLock = IsSilhouette;
			RouteFactory = SkipDbVerify;
			
			Secondary = SourceIds;
			HalfDown = ModuleType;
			YOffsetBasis = BaseMarkTask;
			
			RemoveMethod = SymMethod;
			Figures = TimeoutDefault;
			Worker = TypeUnderTest;
			TheLogger = FilePattern;
			RemotePath = IsRecording;
			ExecutingTask = IsInCallback;
		}
	}
}
