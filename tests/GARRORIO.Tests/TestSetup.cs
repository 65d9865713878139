// The stand-ins' folders are named by environment variables, which are the whole process's, so
// the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
