/*
 * Adds the online-match parts to the scene the game screen builds: the opponent search view, the
 * turn timer, the in-game chat, and two stats popups on the player panel. Both "GameScreen" and
 * "UIBotPanel" are found by name, so BuildGameScreen must run first. The stats Texts are attached
 * by reflection from field names, and Press components on the two avatars open the popups.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// An online match's parts: the search-for-opponent panel, the turn timer, the chat window and
    /// the players' stats popups (a press on an avatar opens them).
    /// </summary>
    static partial void BuildMatch()
    {
        GameObject root = GameObject.Find("GameScreen");
        UISearch4Opp search = Child(root, "Search4Opp").AddComponent<UISearch4Opp>();
        search.gameObject.AddComponent<AudioSource>();
        search.ThisUIObject = Child(search.gameObject, "Search4OppUI");
        search.MyName = Child(search.ThisUIObject, "SearchMyName").AddComponent<Text>();
        search.OppName = Child(search.ThisUIObject, "SearchOppName").AddComponent<Text>();
        search.MyRdy = Child(search.ThisUIObject, "MyReady").AddComponent<Text>();
        search.OppRdy = Child(search.ThisUIObject, "OppReady").AddComponent<Text>();
        search.Hashes = Child(search.ThisUIObject, "Hashes").AddComponent<Text>();
        // Rdy is the search view's only button.
        search.buttons.Add(Button(search.ThisUIObject, "Rdy"));

        GameObject timer = Child(root, "TurnTimer");
        timer.AddComponent<SpriteRenderer>();
        timer.AddComponent<TimerAlphaScript>();
        // The timer object gets only a SpriteRenderer and two script components.
        timer.AddComponent<TimerAssigner>();

        UIChat chat = Child(root, "UIChat").AddComponent<UIChat>();
        chat.gameObject.AddComponent<AudioSource>();
        chat.ThisUIObject = Child(chat.gameObject, "ChatUI");
        chat.InputField = Child(chat.ThisUIObject, "ChatInput").AddComponent<InputField>();
        chat.scrollContainer = Child(chat.ThisUIObject, "ChatMessages").transform;
        Button send = Button(chat.ThisUIObject, "SendBtn");
        // The lambda reads InputField.text when the button is clicked, not when the listener is
        // added.
        send.onClick.AddListener(() => chat.OnSubmitClick(chat.InputField.text));
        chat.buttons.Add(send);
        chat.buttons.Add(Button(chat.ThisUIObject, "CloseChat"));
        GameObject line = new GameObject("ChatLine");
        Child(line, "Text").AddComponent<Text>();
        // The chat line template is registered as "PrivateMesItem"; its label Text is on a child
        // named "Text".
        Engine.AddResource("PrivateMesItem", line);

        UIBotPanel panel = GameObject.Find("UIBotPanel").GetComponent<UIBotPanel>();
        panel.MeStat = Child(panel.ThisUIObject, "MeStat");
        panel.OppStat = Child(panel.ThisUIObject, "OppStat");
        // The loops cover 2 sides × 4 values × 2 suffixes, which is 16 fields. For example,
        // "Me"+"LVL"+"" gives MeLVL under MeStat, and "Opp"+"WL"+"Value" gives OppWLValue under
        // OppStat. Each name must be a public instance field of UIBotPanel: GetField gives null
        // otherwise, and SetValue then throws.
        foreach (string side in new[] { "Me", "Opp" })
            foreach (string value in new[] { "LVL", "Credits", "LBPos", "WL" })
                foreach (string suffix in new[] { "", "Value" })
                    typeof(UIBotPanel).GetField(side + value + suffix).SetValue(panel, Child(side == "Me" ? panel.MeStat : panel.OppStat, side + value + suffix).AddComponent<Text>());
        // Both popups start hidden.
        panel.MeStat.SetActive(false);
        panel.OppStat.SetActive(false);
        panel.MyAva.gameObject.AddComponent<Press>().Action = panel.ShowMyInfo;
        // The opponent's avatar calls ShowOppIngo, under that name.
        panel.OppAva.gameObject.AddComponent<Press>().Action = panel.ShowOppIngo;
    }

    /// <summary>
    /// Unity's event trigger on an object: a click on it runs the action.
    /// </summary>
    class Press : MonoBehaviour
    {
        /// <summary>
        /// Must be set before a click: a null Action throws when it is invoked.
        /// </summary>
        public Action Action;

        /// <summary>
        /// Unity calls this when the mouse is released over the same object it was pressed on.
        /// </summary>
        void OnMouseUpAsButton()
        {
            Action();
        }
    }
}
