/*
 * A FormPrompt of kind ChunkPool. Its private constructor allows only the shared MemorySet
 * instance, and IsLiteralMatch returns itself.
 */
namespace FlexCel.Core
{
	internal class SpecificWriter : FormPrompt
	{
		private SpecificWriter() : base(0) {}

		internal override ExitKind Optimization
		{
			get
			{
				return ExitKind.ChunkPool;
			}
		}
		internal override LeafUOct IsLiteralMatch()
		{
			return this;
		}

		internal static readonly SpecificWriter MemorySet = new SpecificWriter();
	}
}
