/*
 * Shows and hides parts of a status display by toggling sprite renderers. Start and CheckStatus
 * show the bar and icon and hide the info text with its backing. SetStatus hides the bar, and the
 * icon too when status is true. ShowInfoMsg reveals the text and its backing. Update spins the bar
 * only while isStatusBarActive is set.
 */
using UnityEngine;

public class PvpMsg : MonoBehaviour {

public SpriteRenderer statusBar;
public SpriteRenderer icon;
public SpriteRenderer infoMsgBack;
public TextMesh infoMsg;

/// <summary>
/// CheckStatus sets this and SetStatus clears it; Start leaves it false, so the bar does not spin
/// until CheckStatus runs.
/// </summary>
private bool isStatusBarActive;

	// Use this for initialization
	void Start () {
		if (statusBar)
			statusBar.GetComponent<Renderer>().enabled = true;
		if (icon)
			icon.GetComponent<Renderer>().enabled = true;
		if (infoMsg)
			infoMsg.GetComponent<Renderer>().enabled = false;
		if (infoMsgBack)
		{
			infoMsgBack.GetComponent<Renderer>().enabled = false;
			// The main camera's orthographic size is half its vertical view extent, so the
			// backing's local height is set to that half-height.
			infoMsgBack.transform.localPosition = new Vector3(0f, Camera.main.GetComponent<Camera>().orthographicSize, -1f);
		}
	}

public void CheckStatus()
{
		isStatusBarActive = true;
        if (statusBar)
            statusBar.GetComponent<Renderer>().enabled = true;
        if (icon)
            icon.GetComponent<Renderer>().enabled = true;
        if (infoMsg)
            infoMsg.GetComponent<Renderer>().enabled = false;
        if (infoMsgBack)
            infoMsgBack.GetComponent<Renderer>().enabled = false;
}

public void SetStatus(bool status)
{
		isStatusBarActive = false;
		statusBar.GetComponent<Renderer>().enabled = false;
		if(status)
			icon.GetComponent<Renderer>().enabled = false;

}

public void ShowInfoMsg(string msg)
{
    if (infoMsg)
    {
        infoMsg.text = msg;
        infoMsg.GetComponent<Renderer>().enabled = true;
    }

    if (infoMsgBack)
    {
        infoMsgBack.GetComponent<Renderer>().enabled = true;
    }
}

public float rotateSpeed = 500f;

void Update()
{
	if(isStatusBarActive)
		statusBar.transform.Rotate(Vector3.back, rotateSpeed * Time.deltaTime);
		
}
}
