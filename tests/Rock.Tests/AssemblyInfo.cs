using Xunit;

// The library's caches and pools are single-threaded by design.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
