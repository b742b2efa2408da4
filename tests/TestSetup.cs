using Xunit;

// The engine stand-in is one static world (paths, objects, clock), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
