/*
 * Shows the player's current lives count in a label, rewriting the text every frame so it follows
 * changes made elsewhere.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.Components.GGCompetition
{ 
    public class Currency_Lives : MonoBehaviour
    {
        public UILabel label;

        public void Update()
        {
            label.text = string.Format("{0}", Currencies.Life);
        }
    }
}
