using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The game and the Unity stand-in keep their state in statics (the live objects, the frame clock, the service
// locator, the event dispatcher), as Unity's single-threaded player does: tests run one at a time, their classes in
// the order of their names, the same in every run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("MergeDragons.Tests.ByNameOrderer", "MergeDragons.Tests")]

namespace MergeDragons.Tests
{
    public class ByNameOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
        }
    }
}
