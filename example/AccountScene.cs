using com.calroRix.VkUnityPlugin;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The account panel's sign-in and rename controls, and the sign-in objects behind them: the VK
    /// and Facebook components SocialAuthController looks up, its downloader, and the avatars.
    /// </summary>
    static partial void BuildAccount()
    {
        // The sign-in stand-ins' pictures are on the servers' stand-in, beside the backend.
        SignIn.SocialUser.PictureHost = "http://" + MainSettings.Backend + "/";
        RegistrationView registration = GameObject.Find("Registration").GetComponent<RegistrationView>();
        AddButtons(registration, registration.ThisUIObject, "FacebookBtn", "GooglePlusBtn", "VKontakteBtn", "RenameBtn");
        registration.nameField = Child(registration.ThisUIObject, "NameField").AddComponent<InputField>();
        registration.failText = Child(registration.ThisUIObject, "FailText").AddComponent<Text>();
        registration.nameText = Child(registration.ThisUIObject, "AccountName").AddComponent<Text>();

        new GameObject("VkApi").AddComponent<VkApi>();
        new GameObject("FbApi").AddComponent<FbApi>();
        GameObject social = new GameObject("SocialAuth");
        social.AddComponent<Downloader>();
        social.AddComponent<SocialAuthController>();
        social.AddComponent<SocialAuthAssigner>();
        AvatarController avatars = new GameObject("Avatars").AddComponent<AvatarController>();
        avatars.DefaultAvatar = Sprite.Create(null, new Rect(0, 0, 0, 0), Vector2.zero);
        // Set here, since the cached profile read at the start asks for my avatar before the
        // controller's own lookup runs.
        avatars.downl = social.GetComponent<Downloader>();
    }
}
