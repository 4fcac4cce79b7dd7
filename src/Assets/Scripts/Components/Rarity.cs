using System.Collections.Generic;
using UnityEngine;

// How rare an object is, with the name and colours its labels show.
public class Rarity
{
    // Outline colour of a rarity label drawn over a dark background.
    public static readonly Color Color_RareBlackBG = new Color(0f, 0f, 0f, 1f);

    static readonly Dictionary<RarityID, Rarity> s_rarities = new Dictionary<RarityID, Rarity>();

    public readonly RarityID Rareness;
    public readonly Color TextColor;
    public readonly Color TextShadowColor;

    Rarity(RarityID rareness, Color textColor, Color shadowColor)
    {
        Rareness = rareness;
        TextColor = textColor;
        TextShadowColor = shadowColor;
    }

    public static Rarity Get(RarityID id)
    {
        Rarity rarity;
        if (s_rarities.TryGetValue(id, out rarity)) return rarity;
        Color text, shadow;
        switch (id)
        {
            case RarityID.Uncommon: text = new Color(0.35f, 0.85f, 0.35f); shadow = new Color(0.05f, 0.25f, 0.05f); break;
            case RarityID.Rare: text = new Color(0.3f, 0.6f, 1f); shadow = new Color(0.05f, 0.1f, 0.35f); break;
            case RarityID.Epic: text = new Color(0.75f, 0.4f, 1f); shadow = new Color(0.2f, 0.05f, 0.3f); break;
            case RarityID.Legendary: text = new Color(1f, 0.65f, 0.1f); shadow = new Color(0.35f, 0.2f, 0f); break;
            case RarityID.Mythical: text = new Color(1f, 0.3f, 0.3f); shadow = new Color(0.35f, 0.05f, 0.05f); break;
            case RarityID.Premium: text = new Color(1f, 0.85f, 0.2f); shadow = new Color(0.4f, 0.25f, 0f); break;
            case RarityID.Event: text = new Color(0.2f, 0.9f, 0.9f); shadow = new Color(0f, 0.25f, 0.25f); break;
            default: text = Color.white; shadow = new Color(0.2f, 0.2f, 0.2f); break;
        }
        rarity = new Rarity(id, text, shadow);
        s_rarities[id] = rarity;
        return rarity;
    }

    // The rarity's name as shown to the player (localized where the term exists), empty for none.
    public string Name
    {
        get
        {
            if (Rareness == RarityID.None) return string.Empty;
            string term = I2.Loc.LocalizationManager.GetTermTranslation("Rarity_" + Rareness);
            return string.IsNullOrEmpty(term) ? Rareness.ToString() : term;
        }
    }

    public void FormatRarityLabel(UILabel label, string text)
    {
        if (label == null) return;
        label.text = text;
        label.color = TextColor;
        label.effectColor = TextShadowColor;
    }
}
