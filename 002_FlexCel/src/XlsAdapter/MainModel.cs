/*
 * Pairs one MyService and one ExecutionState per preset style entry, both created with the model
 * and never replaced.
 */
namespace FlexCel.XlsAdapter;

internal class MainModel
{
	internal readonly MyService PullRequest = new();
	internal readonly ExecutionState HttpListener = new();
}
