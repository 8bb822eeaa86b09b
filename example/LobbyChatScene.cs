/*
 * Finds MainMenuRoot by name and adds two things to it: a ChatButtons panel listing ChatBtn, and
 * the lobby chat view with its input field, lines text and send and back buttons, followed by its
 * assigner. MainMenuRoot is looked up with GameObject.Find, so it must already exist and be
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The main menu's ChatBtn and the lobby chat panel it opens.
    /// </summary>
    static partial void BuildLobbyChat()
    {
        GameObject root = GameObject.Find("MainMenuRoot");
        UIComponent chatButtons = Child(root, "ChatButtons").AddComponent<UIComponent>();
        // ChatBtn is a child of the ChatButtons object, not of root.
        chatButtons.buttons.Add(Button(chatButtons.gameObject, "ChatBtn"));

        GameObject chatObject = Child(root, "LobbyChat");
        LobbyChatComponent chat = chatObject.AddComponent<LobbyChatComponent>();
        chat.ChatUI = Child(chatObject, "LobbyChatUI");
        chat.InputField = Child(chat.ChatUI, "ChatInput").AddComponent<InputField>();
        chat.Lines = Child(chat.ChatUI, "ChatLines").AddComponent<Text>();
        // SendBtn and BackBtn are held as fields rather than entries in a buttons list.
        chat.SendBtn = Button(chat.ChatUI, "SendBtn");
        chat.BackBtn = Button(chat.ChatUI, "BackBtn");
        chatObject.AddComponent<LobbyChatAssigner>();
    }
}
