/*
 * Builds and lays out a row of star pairs for the WorldMapLocation found on this object or its
 * parents. The first Start or UpdateVisibility call runs a one-time setup that captures the level
 * data, creates one pair per displayed star, sets each pair's fill and then applies visibility.
 * Home-area levels destroy the component instead. The star count always comes from
 * NumDisplayStars, so InitStarPairs, UpdateFillOfStarPairs and ResetPosition all index the list
 * with that same count. ResetPosition centres the row around local x = 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class Component_MapStarSet : MonoBehaviour
{
    /// <summary>
    /// Scale given to every star pair when the world map V2 layout is reset.
    /// </summary>
    private static Vector3 kWorldMapV2StarPairScale = new Vector3(2.0f, 2.0f, 1);

    private WorldMapLocation m_worldMapLocation;
    private LevelData m_levelData;
    private List<Component_MapStarPair> m_starPairs;
    private bool m_initialized = false;

    /// <summary>
    /// Gives 0 for missing or secret level data, 3 for a challenge level, and otherwise the number
    /// of active star goals.
    /// </summary>
    public int NumDisplayStars
    {
        get
        {
            if (m_levelData == null || m_levelData.IsSecret)
            {
                return 0;
            }

            if (m_levelData.IsChallenge)
            {
                return 3;
            }

            return m_levelData.ActiveStarGoals.Count;
        }
    }

    private static string StarPairPrefabID
    {
        get
        {
            if (Game.WorldMapV2)
            {
                return "MapLevel_StarPair_worldv2";
            }

            return "MapLevel_StarPair";
        }
    }

    private void Start()
    {
        TryInitialize();
    }

    private void TryInitialize()
    {
        if (!m_initialized)
        {
            // The flag is set before any other work, so the UpdateVisibility call further down
            // re-enters here and returns at once instead of recursing.
            m_initialized = true;

            LockInParentMapLocation();

            // Home areas show no stars, so the component is disabled and destroyed before any
            // pairs are created.
            if (m_levelData != null && m_levelData.IsAHomeArea)
            {
                enabled = false;
                Destroy(this);
                return;
            }
                

            InitStarPairs();
            UpdateFillOfStarPairs();
            UpdateVisibility();
        }
    }

    public void UpdateVisibility()
    {
        TryInitialize();

        // With nothing to display, the whole star set GameObject is hidden.
        if (NumDisplayStars == 0 || (m_levelData != null && m_levelData.IsAHomeArea))
        {
            gameObject.SetActive(false);
            return;
        }

        if (Game.WorldMapV2)
        {
            // In world map V2 the stars are only shown for unlocked locations, and their scale and
            // spacing are reapplied each time.
            gameObject.SetActive(m_worldMapLocation.Unlocked);
            WorldMapV2_ResetScaleAndPosition();
        }
    }

    private void LockInParentMapLocation()
    {
        if (transform.parent == null)
        {
            GuiManager.ErrorMessage("Component_MapStarSet seems to have no parent! It should be attached to a WorldMapLocation.");
            Destroy(this);
            return;
        }

        // Unity's GetComponentInParent also checks this GameObject before it walks up through the
        // ancestors.
        m_worldMapLocation = GetComponentInParent<WorldMapLocation>();
        if (m_worldMapLocation == null)
        {
            GuiManager.ErrorMessage("Component_MapStarSet could not find WorldMapLocation in parent hierarchy.");
            Destroy(this);
            return;
        }

        // The level data is captured once, and every later star count and fill reads from it.
        m_levelData = m_worldMapLocation.ActiveLevelData;
    }

    public void UpdateFillOfStarPairs()
    {
        Component_MapStarPair starPair = null;

        for (int starIndex = 0; starIndex < NumDisplayStars; ++starIndex)
        {
            starPair = m_starPairs[starIndex];

            if (m_levelData != null)
            {
                // A star is filled while its index is below DisplayStars. For example, with 3
                // stars and DisplayStars 2, indices 0 and 1 are filled and index 2 stays unfilled.
                starPair.SetStarFill(m_levelData.DisplayStars > starIndex);
            }
        }
    }

    // Should only be called once per lifetime of the MapStarSet.
    private void InitStarPairs()
    {
        // When no stars are shown, m_starPairs stays null, and ResetPosition and the V2 scale
        // reset both check for that.
        if (NumDisplayStars == 0)
        {
            return;
        }

        m_starPairs = new List<Component_MapStarPair>();

        Component_MapStarPair starPair = null;

        for (int starIndex = 0; starIndex < NumDisplayStars; ++starIndex)
        {
            GameObject prefabGO = Globals.CreateFromPrefab(StarPairPrefabID);
            // Each new pair becomes a child of this set, so the localPosition values set later are
            // relative to it.
            prefabGO.transform.parent = transform;

            starPair = prefabGO.GetComponent<Component_MapStarPair>();
            m_starPairs.Add(starPair);
        }

        ResetPosition();
    }

    public void WorldMapV2_ResetScaleAndPosition()
    {
        if (m_starPairs != null)
        {
            foreach (Component_MapStarPair starPair in m_starPairs)
            {
                // The scale is applied before ResetPosition, so the width measured there includes
                // it.
                starPair.transform.localScale = kWorldMapV2StarPairScale;
            }
        }

        ResetPosition();
    }

    private void ResetPosition()
    {
        if (m_starPairs == null || m_starPairs.Count == 0)
        {
            return;
        }

        // The width comes from the renderer bounds of the first pair's unfilled star, and every
        // pair is assumed to be that wide.
        float starWidth = m_starPairs[0].Star_Unfilled.GetComponent<Renderer>().bounds.size.x;
        float starWidthHalf = starWidth / 2;

        float totalStarWidth = starWidth * NumDisplayStars;
        float currentX = -totalStarWidth / 2;            // Start at the left-most boarder.

        float mapLocationScale = m_worldMapLocation.gameObject.transform.localScale.x;

        Component_MapStarPair starPair = null;

        Transform starPairTrans = null;

        for (int starIndex = 0; starIndex < NumDisplayStars; ++starIndex)
        {
            starPair = m_starPairs[starIndex];
            starPairTrans = starPair.transform;

            // Each pair sits at the centre of its slot, divided by the location's local x scale.
            // For example, with width 1 and 3 stars, the centres are -1, 0 and 1, and with a scale
            // of 2 they become -0.5, 0 and 0.5.
            starPairTrans.localPosition = new Vector3((currentX + starWidthHalf) / mapLocationScale, 0.0f, starPair.transform.localPosition.z);

            currentX += starWidth;
        }
    }
}
