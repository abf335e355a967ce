using Xunit;

// The tests open Windows Forms windows, and Mono's drawing library (libgdiplus) is not safe to use
// from several threads at once: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
