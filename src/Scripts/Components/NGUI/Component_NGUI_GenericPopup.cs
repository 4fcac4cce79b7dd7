/*
 * Stores the confirm and cancel callbacks given to Init and runs the matching one when its button
 * handler fires; an unset callback is skipped.
 */
using System;
using UnityEngine;

public class Component_NGUI_GenericPopup : MonoBehaviour
{
    private Action onConfirm;
    private Action onCancel;

    public void Init(Action onConfirm, Action onCancel)
    {
        this.onConfirm = onConfirm;
        this.onCancel = onCancel;
    }

    public void OnConfirmClicked()
    {
        if (onConfirm != null)
        {
            onConfirm();
        }
    }

    public void OnCancelClicked()
    {
        if (onCancel != null)
        {
            onCancel();
        }
    }
}
