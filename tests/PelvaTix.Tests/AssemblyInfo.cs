using Xunit;

// The tests share the working directory (the program reads Resources/ relative to it) and the
// files under it, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
