/*
 * Shows exactly one of the two star objects, the filled one or the unfilled one, according to the
 * flag passed to SetStarFill.
 */
using UnityEngine;

public class Component_MapStarPair : MonoBehaviour
{
    public GameObject Star_Unfilled;
    public GameObject Star_Filled;

    public void SetStarFill(bool isFilled)
    {
        if (isFilled)
        {
            Star_Unfilled.SetActive(false);
            Star_Filled.SetActive(true);
        }
        else
        {
            Star_Unfilled.SetActive(true);
            Star_Filled.SetActive(false);
        }
    }
}
