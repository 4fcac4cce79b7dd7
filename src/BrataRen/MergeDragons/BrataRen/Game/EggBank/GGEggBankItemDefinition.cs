/*
 * Egg bank item whose Name defaults to the unopened egg. Its static checks test whether a name is
 * the unopened egg or the decision egg.
 */
namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    public class GGEggBankItemDefinition
    {
        const string InitialEgg = "JeweledEggNormal";
        const string DecisionEgg = "JeweledEggDecision";
        public string Name = InitialEgg;

        public static bool IsUnopened(string name) => name == InitialEgg;
        public static bool IsDecision(string name) => name == DecisionEgg;
    }
}
