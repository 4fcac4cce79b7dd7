/*
 * Supplies the phrase texts for SupportedLanguage.CH by filling the inherited phraseMap in the
 * constructor, with one text per key. Keys are grouped by screen prefix, such as Notice_,
 * Consent_, ShowMyData_, DeleteMyData_ and Error_. Several values carry rich-text color, bold and
 * link tags using the link IDs tosLink, privacyPolicyLink and legalAds, along with numbered format
 * placeholders.
 */
#region Using Directives
using System.Collections.Generic;
#endregion

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    public class CH : Translator
    {
	    public override SupportedLanguage Language => SupportedLanguage.CH;

	    /// <summary>
	    /// This translator reports true.
	    /// </summary>
	    public override bool NeedsCustomFont => true;

        public CH()
        {
            // Replaces phraseMap with a new dictionary, so lookups must use these exact key
            // strings, and a repeated key in this initializer would throw ArgumentException at
            // construction. Notice_BodyForNewPlayers and Consent_Body use only {0}, but
            // Notice_BodyForExistingPlayers uses {0} and {1}, so formatting it needs two
            // arguments. Consent_On and Consent_Off keep the Latin ON and OFF.
            phraseMap = new Dictionary<string, string>(){{ "Notice_Title", "通知" }, { "Notice_BodyForNewPlayers", "<color=#91959D>点击“接受”即表示您同意{0}的<color=#1078FC><b><link=\"tosLink\">服务条款</link></b></color>并确认遵守{0}的<color=#1078FC><b><link=\"privacyPolicyLink\">隐私政策。</link></b></color></color>" }, { "Notice_BodyForExistingPlayers", "<color=#91959D>{0}现在是游戏{1}系列的一部分。点击“接受”即表示您同意{1}的<color=#1078FC><b><link=\"tosLink\">服务条款</link></b></color>并确认遵守{1}的<color=#1078FC><b><link=\"privacyPolicyLink\">隐私政策。</link></b></color></color>" }, { "Notice_Accept", "接受" }, { "Consent_Title", "同意通知" }, { "Consent_Body", "<color=#91959D>保护您的信息和尊重您的隐私对我们来说非常重要。我们希望您同意在此游戏中向您展示个性化广告。我们显示广告是为了帮助我们提供免费游戏体验，而且个性化广告更符合您的兴趣爱好。\n请点击“同意”以确认您已年满16岁，并希望从{0}和我们的广告合作伙伴获得个性化广告。如果您点击“拒绝”，您将继续看到广告，但它们不会被个性化，除非这些广告是由已经在其他应用或网站上获得您同意的我方广告合作伙伴提供。有关更多信息，请点击<color=#1078FC><b><link=\"legalAds\">此处</link></b></color>。</color>" }, { "Consent_Accept", "同意" }, { "Consent_Deny", "拒绝" }, { "Consent_Ok", "确定" }, { "Consent_On", "ON" }, { "Consent_Off", "OFF" }, { "ShowMyData_Title", "显示我的数据" }, { "ShowMyData_Body", "<color=#91959D>请在下方输入您的电子邮件地址以查看数据。我们将发送一个代码，以验证您的电子邮件是否正确。</color>" }, { "ShowMyData_EmailTitle", "电子邮件：" }, { "ShowMyData_EnterCode", "输入代码" }, { "ShowMyData_Submit", "提交" }, { "ShowMyData_EmailMessage", "请输入有效的电子邮件" }, { "PrivacySettings_TermsOfService", "服务条款" }, { "PrivacySettings_PrivacySettings", "隐私政策" }, { "PrivacySettings_ChangeConsentStatus", "更改同意状态" }, { "PrivacySettings_DeleteMyData", "删除我的数据" }, { "PrivacySettings_ShowMyData", "显示我的数据" }, { "DeleteMyData_Title", "删除我的数据" }, { "DeleteMyData_Body", "<color=#91959D>如果删除数据，您将丢失所有进度，无法继续当前游戏。</color>" }, { "DeleteMyData_ConfirmationBody", "确定要删除数据吗？" }, { "DeleteMyData_Yes", "是" }, { "DeleteMyData_Cancel", "取消" }, { "DeleteMyDataConfirmation_Title", "删除数据的操作是不可撤销的。" }, { "DeleteMyDataConfirmation_Body", "<color=#91959D>您将丢失所有进度，游戏将重新开始。</color>" }, { "DeleteMyDataConfirmation_ConfirmationBody", "<b>确定吗？</b>" }, { "DeleteMyDataConfirmation_Yes", "是" }, { "DeleteMyDataConfirmation_Cancel", "取消" }, { "DeletedData_Title", "很抱歉看到您离开！" }, { "DeletedData_Body", "<color=#91959D>您的数据删除请求已排入队列中。\n如果您想再次玩游戏，请重新启动该应用程序。</color>" }, { "DeletedData_Ok", "确定" }, { "Success_Title", "成功" }, { "Success_Body", "<color=#91959D>电子邮件验证成功。系统将立即向您的电子邮件地址发送数据。</color>" }, { "Success_Ok", "确定" }, { "Confirmation_Title", "确认" }, { "Confirmation_Body", "<color=#91959D>请在下方字段中输入您收到的验证码，以接收数据。这可能需要一点时间 - 如果没有收到，请务必检查垃圾邮件文件夹。如果仍未收到代码，请点击“请求新代码”，新代码将发送到提供的电子邮件。</color>" }, { "Confirmation_Code", "代码：" }, { "Confirmation_RequestNewCode", "请求新代码" }, { "Confirmation_Submit", "提交" }, { "Confirmation_CodeMessage", "请输入虚拟代码" }, { "Error_Title", "出现问题" }, { "Error_Body", "我们无法处理您的请求。请检查您的连接，然后重试" }, { "Error_Ok", "确定" }, { "Connection_Error_Title", "连接错误" }, { "Connection_Error_Body", "您尝试执行的操作需要有效的Internet连接。请检查您的连接，然后重试。" }, { "Connection_Error_Ok", "确定" }};
        }
    }
}
