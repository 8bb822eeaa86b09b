using ru.evrevex.logic;
using UnityEngine.UI;

/// <summary>
/// The account panel: on_show_registration opens it and on_hide_registration closes it. The sign-in
/// buttons stay disabled while a sign-in runs (on_auth_*) until on_enable_btns; on_show_fail shows
/// why a sign-in or rename failed, on_set_myname the player's name, and on_select_inputfield opens
/// the name field, whose typed name goes to the state as end_rename.
/// </summary>
public class RegistrationView : UIComponent {

	public InputField nameField;
	public Text failText;
	public Text nameText;

	public override void _Start() {
		nameField.onEndEdit.AddListener(OnNameEntered);
		base._Start();
	}

	public override void Show() {
		base.Show();
		failText.text = string.Empty;
		nameField.gameObject.SetActive(false);
	}

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		base.HandleOnGlobalEvent(sender, args);
		switch (args.EventName) {
		case "on_show_registration":
			Show();
			break;
		case "on_hide_registration":
			Hide();
			break;
		case "on_auth_fb":
		case "on_auth_g+":
		case "on_auth_vk":
			failText.text = string.Empty;
			Enable(false);
			break;
		case "on_enable_btns":
			Enable(true);
			break;
		case "on_show_fail":
			failText.text = (string)args.Args[0];
			break;
		case "on_set_myname":
			nameText.text = (string)args.Args[0];
			break;
		case "on_select_inputfield":
			nameField.gameObject.SetActive(true);
			nameField.ActivateInputField();
			break;
		}
	}

	private void OnNameEntered(string name) {
		nameField.gameObject.SetActive(false);
		SendActiveLogic("end_rename", name);
	}
}
