using Xunit;

// The program keeps its state in statics (VDB, GlobSet, XMLService, RC): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
