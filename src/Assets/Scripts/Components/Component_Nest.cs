/*
 * Shows as many egg renderers as eggs remain, both at spawn and on each tap.
 */
using UnityEngine;

public class Component_Nest : MonoBehaviour 
{
	// Public vars
	public GameObject[] m_eggGameObjectRenderers;

	// Methods
	void Start()
	{
		// Turn visibility of eggs on & off
		DrawnObject drawnObject = GetComponent<DrawnObject>();
		if ( drawnObject != null && drawnObject.HasTapsAvailable )
		{					
			UpdateEggVisibility( drawnObject.m_tapsLeft );
		}
	}

	public void Tapped( int eggsLeftInNest )
	{
		UpdateEggVisibility( eggsLeftInNest );
	}

	void UpdateEggVisibility( int eggsLeftInNest )
	{
		int countEggsAdded = 0;
		for ( int eggIndex = 0; eggIndex < m_eggGameObjectRenderers.Length; eggIndex++ )
		{
			// Fills from index 0: 3 eggs with 5 renderers shows the first three and hides two;
			// eggs beyond the array's length are ignored.
			if ( eggsLeftInNest > countEggsAdded )
			{
				m_eggGameObjectRenderers[ eggIndex ].SetActive( true );
				countEggsAdded++;
			}
			else
			{
				m_eggGameObjectRenderers[ eggIndex ].SetActive( false );
			}
		}
	}
}
