// The cloud-save scene: the controller and, beside it (not under it: the controller outlives the
// scene, its screens do not), the eight screens with the fields and buttons their code reads. It is
// the first scene the game loads (the controller logs in by itself or goes on to the main menu), and
// the main menu's cloud button loads it again.
using UnityEngine;

public static partial class Scenes
{
    public const string cloudScene = "CloudSave";

    public static GameObject Cloud()
    {
        var screens = new GameObject("CloudScreens");

        var select = CloudScreen<CloudSave_Screen_SelectLoginOrRegister>(screens, "SelectLoginOrRegister", "OnClickRegister", "OnClickLogin", "OnClickBack");

        CloudSave_Screen_Login login = CloudScreen<CloudSave_Screen_Login>(screens, "Login", "OnClickOK", "OnClickSwitchRegister", "OnClickSwitchLogin", "OnClickBack", "OnClickForgotPassword");
        login.emailField = CloudInput(login.gameObject, "Email", 1);
        login.passwordField = CloudInput(login.gameObject, "Password", -1);
        GameObject remember = Box(Quad(login.gameObject, "RememberPassword").gameObject);
        login.rememberPasswordCheckbox = remember.AddComponent<CloudSave_Checkbox>();
        login.rememberPasswordCheckbox.materialOff = new Material(Shader.Find("Unlit/Transparent"));
        login.loginModeObjects = Child(login.gameObject, "LoginMode");
        login.registerModeObjects = Child(login.gameObject, "RegisterMode");

        var autoLogin = CloudScreen<CloudSave_Screen_Login>(screens, "AutoLogin");

        CloudSave_Screen_Menu menu = CloudScreen<CloudSave_Screen_Menu>(screens, "Menu", "OnClickBack", "OnClickSetPassword", "OnClickLogout");
        menu.loginInfoText = Text(menu.gameObject, "LoginInfo");
        menu.loginInfoText.gameObject.AddComponent<MUI_setup_LineBreak>().wantedWidth = 20f;
        menu.previewLabelsText = Text(menu.gameObject, "PreviewLabels");
        menu.localSavePreviewText = Text(menu.gameObject, "LocalSave");
        menu.cloudSavePreviewText = Text(menu.gameObject, "CloudSave");
        menu.importButton = Button(menu.gameObject, "OnClickImport", menu.gameObject, "OnClickImport");
        menu.exportButton = Button(menu.gameObject, "OnClickExport", menu.gameObject, "OnClickExport");
        menu.importFromOldCludButton = Button(menu.gameObject, "OnClickImportFromOldCloud", menu.gameObject, "OnClickImportFromOldCloud");

        CloudSave_Screen_ChangePassword change = CloudScreen<CloudSave_Screen_ChangePassword>(screens, "ChangePassword", "OnClickChangePassword", "OnClickBack");
        change.oldPasswordField = CloudInput(change.gameObject, "OldPassword", 1);
        change.newPasswordField = CloudInput(change.gameObject, "NewPassword", -1);

        CloudSave_Screen_ResetPassword reset = CloudScreen<CloudSave_Screen_ResetPassword>(screens, "ResetPassword", "OnClickResetPassword", "OnClickBack");
        reset.emailField = CloudInput(reset.gameObject, "Email", 1);

        var importOld = CloudScreen<CloudSave_Screen_ImportOldCloudMessage>(screens, "ImportOldCloudMessage", "OnClickYes", "OnClickNo");

        CloudSave_Screen_Message message = CloudScreen<CloudSave_Screen_Message>(screens, "Message", "OnClickOK", "OnClickCancel");
        message.messageText = Text(message.gameObject, "Text");

        var go = new GameObject("CloudSave_Controller");
        go.SetActive(false);
        CloudSave_Controller controller = go.AddComponent<CloudSave_Controller>();
        controller.selectLoginOrRegisterScreen = select;
        controller.loginScreen = login;
        controller.autoLoginScreen = autoLogin;
        controller.menuScreen = menu;
        controller.changePasswordScreen = change;
        controller.resetPasswordScreen = reset;
        controller.importOldCloudMessageScreen = importOld;
        controller.messageScreen = message;
        go.SetActive(true);
        return go;
    }

    // A screen with its message line and its buttons, each named after the function it calls.
    static T CloudScreen<T>(GameObject parent, string name, params string[] buttons) where T : CloudSave_Screen
    {
        GameObject go = Child(parent, name);
        T screen = go.AddComponent<T>();
        screen.messageField = Text(go, "Message");
        foreach (string function in buttons)
        {
            Button(go, function, go, function);
        }
        return screen;
    }

    // A text field the player clicks and types into, above or below the screen's buttons.
    static MUI_InputText CloudInput(GameObject parent, string name, float y)
    {
        GameObject go = Box(Text(parent, name).gameObject);
        go.transform.localPosition = new Vector3(0, y, 0);
        return go.AddComponent<MUI_InputText>();
    }
}
