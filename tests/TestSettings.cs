using Xunit;

// The stand-ins are servers in this process and the sync keeps static state: run one test class at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
