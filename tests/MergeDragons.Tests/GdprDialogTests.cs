using System;
using System.Collections.Generic;
using System.Reflection;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MergeDragons.Tests
{
    /// The GDPR dialogs on the GDPRCanvas_Legacy canvas, shown through GDPRDialogController as GDPRClientService does.
    public class GdprDialogTests : IDisposable
    {
        readonly GDPRDialogController controller;

        public GdprDialogTests()
        {
            TestGame.ResetScene();
            Translator.SwitchTranslation(SupportedLanguage.EN);
            var canvas = UnityEngine.Object.Instantiate(Resources.Load("GDPRCanvas_Legacy")) as GameObject;
            controller = canvas.GetComponent<GDPRDialogController>();
        }

        public void Dispose()
        {
            Translator.SwitchTranslation(SupportedLanguage.EN);
            TestGame.ResetScene();
        }

        static T Field<T>(object dialog, string name)
        {
            return (T)dialog.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
        }

        T Show<T>(GDPRDialogController.DialogType type, Dictionary<DialogOptions, object> options = null) where T : Component
        {
            controller.ShowDialog(type, options);
            T dialog = controller.GetGameObject(type).GetComponent<T>();
            Assert.True(dialog.gameObject.activeSelf);
            return dialog;
        }

        [Fact]
        public void ShowMyDataSendsAValidEmailAndRefusesAnInvalidOne()
        {
            string sent = null;
            controller.OnShowMyData += email => sent = email;
            var dialog = Show<ShowMyDataDialog>(GDPRDialogController.DialogType.ShowMyData);
            Assert.Equal("Show My Data", Field<TMPro.TextMeshProUGUI>(dialog, "showMyDataTitle").text);

            Field<InputField>(dialog, "emailInputField").text = "player@mail";
            Field<Button>(dialog, "submitButton").onClick.Invoke();
            Assert.Null(sent);
            Assert.True(Field<Text>(dialog, "errorMessage").gameObject.activeSelf);

            Field<InputField>(dialog, "emailInputField").text = "player@mail.com";
            Field<Button>(dialog, "submitButton").onClick.Invoke();
            Assert.Equal("player@mail.com", sent);
            Assert.False(dialog.gameObject.activeSelf);
        }

        [Fact]
        public void ConfirmationSendsTheCodeForTheEmailAndRefusesAnEmptyCode()
        {
            string[] sent = null;
            controller.OnConfirmation += (email, code) => sent = new[] { email, code };
            var dialog = Show<ConfirmationDialog>(GDPRDialogController.DialogType.Confirmation,
                new Dictionary<DialogOptions, object> { { DialogOptions.CONFIRMATION_EMAIL, "player@mail.com" } });

            Field<Button>(dialog, "submitButton").onClick.Invoke();
            Assert.Null(sent);

            Field<InputField>(dialog, "codeInputField").text = "1234";
            Field<Button>(dialog, "submitButton").onClick.Invoke();
            Assert.Equal(new[] { "player@mail.com", "1234" }, sent);
        }

        [Fact]
        public void DeleteMyDataAndItsConfirmationPassTheAnswerOn()
        {
            var answers = new List<string>();
            controller.OnDeleteDataRequest += yes => answers.Add("request " + yes);
            controller.OnDeleteDataConfirmedRequest += yes => answers.Add("confirmed " + yes);

            Field<Button>(Show<DeleteMyDataDialog>(GDPRDialogController.DialogType.DeleteMyData), "yesButton").onClick.Invoke();
            Field<Button>(Show<DeleteMyDataConfirmationDialog>(GDPRDialogController.DialogType.DeleteMyDataConfirmation), "cancelButton").onClick.Invoke();

            Assert.Equal(new List<string> { "request True", "confirmed False" }, answers);
        }

        [Fact]
        public void TranslatorFallsBackToEnglishAndShowsMissingKeysAsTheKey()
        {
            Translator.SwitchTranslationViaSystemLanguage(SystemLanguage.German);
            Assert.Equal("Meine Daten zeigen", Translator.Instance.GetPhrase("ShowMyData_Title"));

            Translator.SwitchTranslationViaSystemLanguage(SystemLanguage.Arabic);
            Assert.Equal(SupportedLanguage.EN, Translator.Instance.Language);
            Assert.Equal("{No_Such_Key}", Translator.Instance.GetPhrase("No_Such_Key"));
            Assert.Equal("{No_Such_Key with ARGS  a, b}", Translator.Instance.GetPhrase("No_Such_Key", "a", "b"));
        }
    }
}
