/*
 * Holds the scene references for one booster button: kind, selected state, purchase button, rays
 * and quantity label. It logs an error stating that competition events are deprecated as soon as
 * the component wakes.
 */
using UnityEngine;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
    public class GGBoosterButton_View : MonoBehaviour
    {
        public GGBoosterType GGBoosterType;
        public GameObject SelectedState;
        public GameObject PurchaseButton;
        public GameObject Rays;
        public UILabel Quantity;

        void Awake()
        {
            Debug.LogError("Competition events are deprecated!");
        }
    }
}
