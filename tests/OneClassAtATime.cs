// The net48 tests run under Mono 6.8, whose runtime crashes now and then (SIGSEGV in native code) when test classes
// run side by side: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
