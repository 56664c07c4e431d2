using Xunit;

// The device requests share RequestSender's one semaphore and the tests share Tx's culture.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
