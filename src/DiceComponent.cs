/*
 * Plays dice sprite animations for the game logic and reports when they finish through OnResult.
 * The ignoreFirstRoll flag decides which path runs: when it is set, RollDices and RestoreDices
 * work and FirstRoll only hides the dice; when it is clear, only FirstRoll runs past hiding. The
 * two paths are linked by StaticHelpers.FDRolled: the opening roll clears it, its animations set
 * it, and a later RollDices coroutine waits for it. Each die's frames are chosen from Anims by
 * face value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ru.evrevex.logic;

public class DiceComponent : GameComponentBase, IGameComponent
{
    public Sprite[] DiceAnim1, DiceAnim2, DiceAnim3, DiceAnim4, DiceAnim5, DiceAnim6;

    public SpriteRenderer Dice1, Dice2;
    public GameObject[] positions;
    public bool ignoreFirstRoll = false;
    AudioSource  audioSource;

    bool restored = false;

    int cntr = 0;
    Renderer Dice1Renderer;
    Renderer Dice2Renderer;

    /// <summary>
    /// Anims[face - 1] holds the frame sequence for that face; RestoreDices shows its last frame as
    /// the settled result.
    /// </summary>
    Sprite[][] Anims = new Sprite[6][];

    public override event DLogicEvent OnResult;

    void Start(){
        Anims[0] = DiceAnim1;
        Anims[1] = DiceAnim2;
        Anims[2] = DiceAnim3;
        Anims[3] = DiceAnim4;
        Anims[4] = DiceAnim5;
        Anims[5] = DiceAnim6;

        cntr = 0;

        Dice1Renderer = Dice1.GetComponent<Renderer>();
        Dice2Renderer = Dice2.GetComponent<Renderer>();

        SetDices(false);

        audioSource = GetComponent<AudioSource>();
    }

    void Update () {
    }
    
    public void RollDices(params object[] args){
        if (ignoreFirstRoll) {
            StopAllCoroutines();
        }
        Dice1Renderer.enabled = false;
        Dice2Renderer.enabled = false;
        if (!ignoreFirstRoll) return;
        if (Dice1 == null || Dice2 == null) return;
        
        cntr = 0;
        // args holds the two values and, at index 2, the position index; for position 0 the values
        // are swapped between Dice1 and Dice2.
        var p = positions[(int)args[2]];
        transform.position = p.transform.position;
        transform.rotation = p.transform.rotation;

        // Rolling stays true until both animations finish and StartAnim raises EventDiceRolled.
        Dice.Rolling = true;

           
        if ((int)args[2] == 0) {
            StartCoroutine(RollDices((int)args[1], (int)args[0]));
        } else {
            StartCoroutine(RollDices((int)args[0], (int)args[1]));
        }
    }

    public void RestoreDices(params object[] args) {
        if (!ignoreFirstRoll) return;
        if (Dice1 == null || Dice2 == null) return;

        restored = true;

        SetDices(true);

        cntr = 0;
        var p = positions[(int)args[2]];
        transform.position = p.transform.position;
        transform.rotation = p.transform.rotation;
        // The final frame of each value's animation is shown without playback: args {3, 5, 1} puts
        // Dice1 on the last frame of face 3.
        Sprite[] an = Anims[(int)args[0] - 1];
        Dice1.sprite = an[an.Length - 1];
        an = Anims[(int)args[1] - 1];
        Dice2.sprite = an[an.Length - 1];

        restored = false;
    }

    public void FirstRoll(params object[] args) {
        Dice1Renderer.enabled = false;
        Dice2Renderer.enabled = false;
        if (ignoreFirstRoll) return;
        if (Dice1 == null || Dice2 == null) return;
        cntr = 0;
        Dice.Rolling = true;
        
        StartCoroutine(FirstRollDices((int)args[0], (int)args[1]));
    }
    
    IEnumerator RollDices(int d1, int d2) {
        // Waits until the opening roll has finished animating; FDRolled is shared static state.
        while (!StaticHelpers.FDRolled) {
            yield return new WaitForEndOfFrame();
        }
        StartCoroutine(StartAnim(Dice1, d1, 30));
        // The second die starts 0.3 s after the first, and the sound plays 2/15 s (about 0.13 s)
        // after that.
        yield return new WaitForSeconds(.3f);
        StartCoroutine(StartAnim(Dice2, d2, 30));
        yield return new WaitForSeconds(2.0f / 15);
        audioSource.Play();
    }

    IEnumerator FirstRollDices(int d1, int d2) {
        StaticHelpers.FDRolled = false;
        StartCoroutine(StartAnim(Dice1, d1, 30));
        StartCoroutine(StartAnim(Dice2, d2, 30));        

        // The sound is timed 13/30 s into both animations, around frame 13 at 30 fps.
        yield return new WaitForSeconds(13.0f/30);
        audioSource.Play();
	while (!StaticHelpers.FDRolled) {
            yield return new WaitForEndOfFrame();
        }
        // The result stays on screen for a second before the dice are hidden and
        // EventDiceFirstRolled is reported.
        yield return new WaitForSeconds(1.0f);
        SetDices(false);
        Dice.Rolling = false;
        OnResult(this, new LogicEventArgs("EventDiceFirstRolled", null));
    }

    /// <summary>
    /// Each frame shows for 1/fps seconds, so 15 sprites at 30 fps take 0.5 s.
    /// </summary>
    IEnumerator StartAnim(SpriteRenderer dice, int num, float fps){
        Sprite[] anim = Anims[num - 1];

        for (int i = 0; i < anim.Length; i++) {
            dice.sprite = anim[i];
            dice.GetComponent<Renderer>().enabled = true;
            yield return new WaitForSeconds(1.0f / fps);
        }
        if (!ignoreFirstRoll) {
            StaticHelpers.FDRolled = true;
        }

        // cntr counts finished animations and the event fires when the second one ends, so each
        // roll must animate both dice and reset cntr first.
        cntr++;
        if (cntr == 2 && ignoreFirstRoll) {
            if (!ignoreFirstRoll) {
                SetDices(false);
                Hide();
            }
            Dice.Rolling = false;
            OnResult(this, new LogicEventArgs("EventDiceRolled", null));
        }
    }
    
    
    public void SetDices(bool enabled) {
        // With ignoreFirstRoll set, a hide request is refused unless restored is true; a show
        // request always goes through.
        if (!restored && !enabled && ignoreFirstRoll) return;
        Dice1Renderer.enabled = enabled;
        Dice2Renderer.enabled = enabled;
    }

    public void ResetDices() {
        StopAllCoroutines();
        Dice1Renderer.enabled = false;
        Dice2Renderer.enabled = false;
    }
}
