using Xunit;

namespace MergeDragons.Tests
{
    // The merge chains that the object definitions build when they load (MatchObjectDefinition.BuildDiscoveryChains
    // -> DiscoveryChain.AddToChain) and that merges, direct upgrades and the Dragon Book walk.
    public class DiscoveryChainTests
    {
        static MatchObjectDefinition Def(string name, int position)
        {
            return new MatchObjectDefinition { PrefabName = name, EnglishChainName = "S5 Test Chain", ChainPosition = position };
        }

        [Fact]
        public void TheBootedDragonsChainLeadsFromOneDragonToTheNext()
        {
            TestGame.Boot();
            MatchObjectDefinition whelp = MatchObjectDefinition.Definitions["Dragon_Fire_1"];
            Assert.Same(MatchObjectDefinition.Definitions["Dragon_Fire_2"], whelp.ChainObj.GetNextAfter(whelp));
        }

        [Fact]
        public void ChainIsBuiltInOrderAndWalkedOneBasedAndToItsEnd()
        {
            MatchObjectDefinition first = Def("S5_1", 1), second = Def("S5_2", 2), third = Def("S5_3", 3);
            try
            {
                DiscoveryChain chain = DiscoveryChain.AddToChain(first);
                DiscoveryChain.AddToChain(second);
                DiscoveryChain.AddToChain(third);
                Assert.Null(DiscoveryChain.AddToChain(new MatchObjectDefinition { PrefabName = "S5_loose" }));

                Assert.Equal(3, chain.ChainSize);
                Assert.Same(chain, second.ChainObj);
                Assert.Same(second, chain.GetNextAfter(first));
                Assert.Null(chain.GetNextAfter(third));
                Assert.Same(third, DiscoveryChain.GetChainSiblingAtIndex(first, 3));
                Assert.Null(DiscoveryChain.GetChainSiblingAtIndex(first, 0));
                Assert.Null(DiscoveryChain.GetChainSiblingAtIndex(first, 4));
                Assert.Null(DiscoveryChain.GetChainSiblingAtIndex(new MatchObjectDefinition { EnglishChainName = "none" }, 1));
            }
            finally
            {
                DiscoveryChain.DiscoveryChains.Remove("S5 Test Chain");
            }
        }

        [Fact]
        public void SecondObjectAtATakenPositionIsRefused()
        {
            MatchObjectDefinition second = Def("S5_2", 2);
            try
            {
                DiscoveryChain chain = DiscoveryChain.AddToChain(Def("S5_1", 1));
                DiscoveryChain.AddToChain(second);
                DiscoveryChain.AddToChain(Def("S5_2b", 2));

                Assert.Equal(2, chain.ChainSize);
                Assert.Same(second, chain.Chain[1]);
            }
            finally
            {
                DiscoveryChain.DiscoveryChains.Remove("S5 Test Chain");
            }
        }
    }
}
