using Xunit;

// The tests share one database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
