/*
 * Shows a promotional popup only to players in the "VIPER_USER" segment, capped by a show count
 * kept in the game database. Its text comes from HypeConstants for the current language code, not
 * from localization terms.
 */
using System;
using BrataRen.MergeDragons;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class Modal_Hype : MonoBehaviour
{
    [SerializeField]
    private Component_NGUI_UITransition transition;

    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UILabel descLabel;

    [SerializeField]
    private UILabel confirmLabel;

    public void Show(List<string> segments)
    {
        int hypePopupShownCount = GGServices.GetDB().GetInt("hypePopupShown",0);
        // Both values default to 0, so with no stored maximum the count check fails and the popup
        // never shows.
        int hypePopupMaxShowCount = GGServices.GetDB().GetInt("hypePopupMaxShowCount",0);

        if (segments.Contains("VIPER_USER") && hypePopupShownCount < hypePopupMaxShowCount)
        {
            SetTitle(HypeConstants.GetTitle(LocalizationManager.CurrentLanguageCode));
            SetDesc(HypeConstants.GetDesc(LocalizationManager.CurrentLanguageCode));
            SetConfirm(HypeConstants.GetConfirm(LocalizationManager.CurrentLanguageCode));
            transition.Show();

            // Increments the stored count only when the popup actually shows.
            GGServices.GetDB().SetInt("hypePopupShown",hypePopupShownCount + 1,true);
            GGAnalyticsHelper.SendHypeEvent("hype","visible");
        }
    }

    public void Hide()
    {
        transition.Hide();
        GGAnalyticsHelper.SendHypeEvent("hype","close");
    }

    private void SetTitle(string title)
    {
        titleLabel.text = title;
    }

    private void SetDesc(string desc)
    {
        descLabel.text = desc;
    }

    private void SetConfirm(string confirm)
    {
        confirmLabel.text = confirm;
    }
}
