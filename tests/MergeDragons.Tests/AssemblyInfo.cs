using Xunit;

// The game and the Unity stand-in keep their state in statics (the live objects, the frame clock, the service
// locator, the event dispatcher), as Unity's single-threaded player does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
