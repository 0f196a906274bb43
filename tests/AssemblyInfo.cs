using Xunit;

// The program's Helper keeps its connection in static members and the licence tests write cfg.ini,
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
