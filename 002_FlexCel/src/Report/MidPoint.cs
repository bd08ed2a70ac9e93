/*
 * Constant value. Processing ignores all coordinates and writes the stored object and the Const
 * type tag into the node.
 */
namespace FlexCel.Report
{
	internal class Midpoint: Model3
	{
		internal object DefaultUser;

		internal Midpoint(TOneCellValue SelectedNodes, object IsElevated): base("Constant", TValueType.Const, -1)
		{
			DefaultUser = IsElevated;
		}

		protected override void ProcessStream(int AssemblyList, int Synthesized, int OAuthChannel, int AllModes, FieldRVATable NumJobsFired)
		{
			NumJobsFired.Initobj = DefaultUser;
			NumJobsFired.ParentFactory = CacheEntries;
		}

	}
}
