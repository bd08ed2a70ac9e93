/*
 * Report tag that, when evaluated with a pending-operation collector in Agent.Commit, queues its
 * stored LightenBlendOp there and then runs the base evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class Always : EraserTool
	{
		internal LightenBlendOp LaunchCount;

		internal Always(string Invalid, TOneCellValue DBType, LightenBlendOp DBName)
			: base(Invalid, TValueType.DeleteRange, -1)
		{
			LaunchCount = DBName;
		}

		protected override void ConvertTypeAs(int Extractor, int Pointer, int DBValue, int ObjPath, BsonString Agent)
		{
			if (Agent.Commit != null)
			{
				Agent.Commit.TestEditHue2(LaunchCount);
			}
			base.ConvertTypeAs(Extractor, Pointer, DBValue, ObjPath, Agent);
		}
	}
}
