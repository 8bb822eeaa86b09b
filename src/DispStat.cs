/*
 * Shows a 6x6 dice-pair table as one text cell for each unordered pair. On start it waits a frame,
 * hides itself unless stalone is set, labels and registers its buttons, builds 21 cells in columns
 * of seven and reports EventStartCreated. ShowDisp takes the player and AI tables and shows or
 * hides the panel. ShowPlayer and ShowAI then write each cell's count, adding the two orders of a
 * pair together. Show and Hide move the panel instead of deactivating it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using ru.evrevex.logic;

public class DispStat: GameComponentBase, IGameComponent {
    public SpriteRenderer SelectedStat;
    public Sprite Pl, AI;
    public Transform Num11, NumFolder;
	public Native2dSimpleButtonWithText[] btns;
	
    Dictionary<string, TextMesh> tms = new Dictionary<string, TextMesh>();
    /// <summary>
    /// Cell spacing in world units: dy between rows and dx between columns.
    /// </summary>
    float dy = .75f, dx = 4.085f;

    public bool stalone;

    private bool isPercent {
		get;
		set;
	}
	
	NativeButtonsBase buttons = null;
    public override event DLogicEvent OnResult;
    int[][] disp, dispAI;    

    public override void Show(params object[] args) {
        transform.position = new Vector3(0, 0, -1.2f);
    }
    /// <summary>
    /// Hides the panel by moving it far to the side; the object stays active.
    /// </summary>
    public override void Hide(params object[] args) {
        transform.position = new Vector3(1000, 0, -1.2f);
    }

	void ButtonsInit(){
        if (btns.Length == 0) {
            return;
        }

        btns[0].textOnButton.text = TextManager.GetString("Player");
		btns[1].textOnButton.text = TextManager.GetString("AI");
		
        buttons = GameObject.Find("Buttons").GetComponent<NativeButtonsBase>();

		// The button list of the found component is replaced with this panel's buttons before its
		// Start is called.
		buttons.buttons = new List<Native2dSimpleButton>();
		buttons.buttons.AddRange(btns);
		buttons.Start();
        buttons = null;
	}

    public void ShowDisp(params object[] args) {
        // args holds {bool visible, player table, AI table}; the tables are kept by reference, so
        // later reads see any counts changed since.
        disp = (int[][])args[1];
        dispAI = (int[][])args[2];
        if ((bool)args[0]) {
            Show();
            ShowPlayer();
        } else {
            Hide();
        }
    }

    public void SetViewType(params object[] args) {
        isPercent = (bool)args[0];
    }

    public void ShowPlayer(params object[] args) {
        SelectedStat.sprite = Pl;
        if (!isPercent) {
	        for (int i = 0; i < disp.Length; i++) {
	            // Starting j at i shows only the upper triangle, because only pairs with i <= j
	            // have cells in tms; the swapped pair is added in.
	            for (int j = i; j < disp[i].Length; j++) {
	                tms[(i + 1).ToString() + ":" + (j + 1).ToString()].text = (disp[i][j] + (i < j ? disp[j][i] : 0)).ToString();
	            }
	        }
		} else {
            for (int i = 0; i < disp.Length; i++) {
                for (int j = 0; j < disp[i].Length; j++) {
                    if (tms.ContainsKey((i + 1).ToString() + ":" + (j + 1).ToString())) {
                    }
                }
            }
		}
    }

    public void ShowAI(params object[] args) {
        SelectedStat.sprite = AI;
        if (!isPercent) {
            for (int i = 0; i < dispAI.Length; i++) {
                for (int j = i; j < dispAI[i].Length; j++) {
                    // This works like ShowPlayer: cell "2:5" shows dispAI[1][4] + dispAI[4][1],
                    // while "3:3" shows dispAI[2][2] once.
                    tms[(i + 1).ToString() + ":" + (j + 1).ToString()].text = (dispAI[i][j] + (i < j ? dispAI[j][i] : 0)).ToString();
                }
            }
		} else {
            for (int i = 0; i < disp.Length; i++) {
                for (int j = 0; j < disp[i].Length; j++) {
                    if (tms.ContainsKey((i + 1).ToString() + ":" + (j + 1).ToString())) {
                    }
                }
            }
		}
    }

    GameObject CreateObject(string proto, string nameAppdx = "") {
        var o = (Instantiate(Resources.Load(proto, typeof(GameObject))) as GameObject);
        o.transform.parent = NumFolder;
        o.name = nameAppdx;
        return o;
    }

    void InitNums() {
        TextMesh tm;
        int x = 0, y = 0;
        var pos = Num11.position;
        for (int i = 0; i < 6; i++) {
            // Starting j at i yields 21 pairs, which is why ShowPlayer and ShowAI index only i <=
            // j.
            for (int j = i; j < 6; j++) {
                tm = CreateObject("DispNumProto", (i + 1).ToString() + ":" + (j + 1).ToString()).GetComponent<TextMesh>();
                tm.transform.position = new Vector3(pos.x + dx * x, pos.y - dy * y++, pos.z);
                // A column wraps after seven cells, so the 21 cells fill three columns; the eighth
                // cell, "2:3", starts the second column at Num11's y.
                if (y == 7) {
                    y = 0; x++;
                }
                tms.Add((i + 1).ToString() + ":" + (j + 1).ToString(), tm);
            }
        }
     }

	// Use this for initialization
	IEnumerator Start () {

		// Setup runs at the end of the first frame, after that frame's other Start methods.
		yield return new WaitForEndOfFrame();
        if (!stalone) {
            Hide();
        }
        ButtonsInit();
        InitNums();
		isPercent = false;
        OnResult(this, new LogicEventArgs("EventStartCreated", new object[0]));
        // The view switches to percent after the creation event, so ShowPlayer and ShowAI take the
        // percent branch until SetViewType(false) arrives.
        SetViewType(new object[] { true});
	}
    void OnDestroy() {
        // Destroys each cell's TextMesh component before the lookup is cleared.
        foreach (var kv in tms) {
            Destroy(kv.Value);
        }
        tms.Clear();
        Resources.UnloadUnusedAssets();
    }
}
