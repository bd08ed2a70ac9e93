using Xunit;

// libgdiplus, which draws and measures for System.Drawing under Mono, is not safe to call from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
