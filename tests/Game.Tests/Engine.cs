using Xunit;

// The engine stand-in keeps its state in statics (one scene, one clock, one input queue), so the tests run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
