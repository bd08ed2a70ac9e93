/*
 * Seven named integer constants, numbered consecutively from zero to six.
 */
namespace FlexCel.Render
{
	internal enum GzipSerializer
	{
        HasChanged = 0,
        IsHealthy = 1,
        SizeOf = 2,
        FakeEnvelope = 3,
        Delete = 4,
        ProbingOnly = 5,
        EndPoints = 6,
	}
}
