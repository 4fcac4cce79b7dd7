using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.UI
{
    /// <summary>
    /// A GDPR dialog driven by the GDPRDialogController.
    /// </summary>
    public interface IGDPRControllerAware
    {
        void SetGDPRDialogController(GDPRDialogController i_dialogController);

        GDPRDialogController GetGDPRDialogController();

        /// <returns>true when the dialog can be shown with these options</returns>
        bool RequestShow(Dictionary<DialogOptions, object> options = null);

        /// <returns>true when the dialog may be hidden</returns>
        bool RequestHide();

        GDPRDialogController.DialogType GetDialogType();

        void Retranslate();
    }
}
