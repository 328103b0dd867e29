// The engine stand-in holds one scene per process, so the tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
