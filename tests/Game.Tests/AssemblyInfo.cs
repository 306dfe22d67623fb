// The engine stand-in keeps its state in statics, so test classes never run in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
