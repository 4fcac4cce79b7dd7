using BrataRen.Framework.Context;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// On a locked chest: shows the chest graphic of the player's A/B test variant of the locked chest merge test
/// (ABTestConstants.KEY_LOCAL_CHEST_MERGE_VARIANT in the settings context; variant 0, the default, is the first graphic).
/// </summary>
public class LockedChestTestGraphicSwap : MonoBehaviour
{
    [SerializeField]
    GameObject[] m_variantGraphics = new GameObject[0];

    public int Variant { get; private set; }

    void Start()
    {
        Init();
    }

    public void Init()
    {
        Variant = GetVariant();
        int shown = m_variantGraphics.Length > 0 ? Mathf.Clamp(Variant, 0, m_variantGraphics.Length - 1) : -1;
        for (int i = 0; i < m_variantGraphics.Length; i++)
        {
            if (m_variantGraphics[i] != null)
            {
                m_variantGraphics[i].SetActive(i == shown);
            }
        }
    }

    static int GetVariant()
    {
        Context context = Context.GetInstance();
        if (context == null || !context.ContainsData(MDConsts.SETTINGS__CONTEXT_KEY, ABTestConstants.KEY_LOCAL_CHEST_MERGE_VARIANT))
        {
            return 0;
        }
        object value = context.GetData(MDConsts.SETTINGS__CONTEXT_KEY, ABTestConstants.KEY_LOCAL_CHEST_MERGE_VARIANT);
        return value is int variant ? variant : 0;
    }
}
