using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MergeDragons.Tests
{
    public class GdprTests
    {
        /// <summary>The dialog canvas as GDPRClientService.createDialog instantiates it.</summary>
        static GDPRDialogController Canvas()
        {
            return Object.Instantiate(Resources.Load<GameObject>("GDPRCanvas_Legacy")).GetComponent<GDPRDialogController>();
        }

        static void Press(GDPRDialogController canvas, string path)
        {
            canvas.transform.Find(path).GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void QueuedDialogsShowInTurnAndReportTheirAnswers()
        {
            GDPRDialogController canvas = Canvas();
            var shown = new List<GDPRDialogController.DialogType>();
            bool? deleteRequested = null, deleteConfirmed = null;
            bool completed = false;
            canvas.OnShow += t => shown.Add(t);
            canvas.OnDeleteDataRequest += confirmed => deleteRequested = confirmed;
            canvas.OnDeleteDataConfirmedRequest += confirmed => deleteConfirmed = confirmed;
            canvas.OnQueueCompleted += () => completed = true;

            canvas.BuildQueue()
                .Add(GDPRDialogController.DialogType.DeleteMyData)
                .Add(GDPRDialogController.DialogType.DeleteMyDataConfirmation);
            canvas.Dequeue();

            Assert.Equal(GDPRDialogController.DialogType.DeleteMyData, canvas.CurrentDialogType);
            Assert.True(canvas.gameObject.activeSelf);
            Press(canvas, "deleteMyDataDialog/yesButton");
            Assert.True(deleteRequested);

            Assert.Equal(GDPRDialogController.DialogType.DeleteMyDataConfirmation, canvas.CurrentDialogType);
            Press(canvas, "deleteMyDataConfirmationDialog/cancelButton");
            Assert.False(deleteConfirmed);

            Assert.True(completed);
            Assert.Equal(GDPRDialogController.DialogType.None, canvas.CurrentDialogType);
            Assert.False(canvas.gameObject.activeSelf);
            Assert.Equal(new[] { GDPRDialogController.DialogType.DeleteMyData, GDPRDialogController.DialogType.DeleteMyDataConfirmation }, shown);
        }

        [Fact]
        public void PromotedDialogGoesBeforeTheQueuedOnesAndTheShownOneIsNotShownTwice()
        {
            GDPRDialogController canvas = Canvas();
            int shows = 0;
            canvas.OnShow += t => shows++;

            canvas.ShowDialog(GDPRDialogController.DialogType.DeleteMyData);
            canvas.ShowDialog(GDPRDialogController.DialogType.DeleteMyData);
            Assert.Equal(1, shows);

            canvas.BuildQueue().Add(GDPRDialogController.DialogType.DeleteMyDataConfirmation);
            canvas.PromoteCurrentIntoQueue();
            canvas.HideDialog(true);

            Assert.Equal(GDPRDialogController.DialogType.DeleteMyData, canvas.CurrentDialogType);
        }

        [Fact]
        public void LoadingIndicatorKeepsTheCanvasUpUntilItIsHidden()
        {
            GDPRDialogController canvas = Canvas();
            canvas.ShowLoading();
            canvas.ShowDialog(GDPRDialogController.DialogType.DeleteMyData);
            canvas.HideDialog();
            Assert.True(canvas.gameObject.activeSelf);
            canvas.HideLoading();
            Assert.False(canvas.gameObject.activeSelf);
        }
    }
}
