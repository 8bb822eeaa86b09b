/*
 * Animates one chip's moves on screen for its ChipModel. Init links model and view both ways and
 * subscribes to the model's selection event. A move starts at once through Move, or comes from
 * moveQueue: Update dequeues one entry at a time, and a coroutine starts each after MoveDelay
 * times NumInRow. While isMoving is set, Update advances a lerp step each frame and MoveChip
 * slides the chip straight or along a parabola from GetParabolaCoef. On arrival the chip snaps to
 * the target, plays a sound and raises OnMoved once the queue is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ChipView : MonoBehaviour {
    public SpriteRenderer Selector;
    public SpriteRenderer SpriteRenderer;
    public float MoveChipLerpSpeed;
    public float MoveDelay;
    public bool IsUndoMove;

    /// <summary>
    /// These are the coefficients of y = a x² + b x + c, written by GetParabolaCoef and read by
    /// GetY; every curved move refits them before MoveChip uses them.
    /// </summary>
    float a, b, c;
    ChipModel model;   
    /// <summary>
    /// Once the x/y distance to the target is at most this value, the chip snaps into place.
    /// </summary>
    const float chipMinDist = 0.001f;
    bool isMovingLine = false;

    float moveChipLerpStep;
    Vector3 chipTargetPos;
    public bool isMoving = false;

    bool isDelaying = false;

    Queue<PartialMove> moveQueue;
    AudioSource audioSource;
    bool isInited = false;
    public class PartialMove {
        public Vector3 NewPos;
        public bool Line;
        public int NumInRow;
        public ChipView Chip;
        public bool IsHit;
        public PartialMove(ChipView chip, Vector3 pos, bool line = false, bool isHit = false) {
            Chip = chip;
            NewPos = pos;
            Line = line;
            IsHit = isHit;
            NumInRow = 0;
        }
    }

	public event System.EventHandler OnMoved;
    
    void Awake(){
        audioSource = GetComponent<AudioSource>();
        isInited = false;
    }
	
	void Start () {
        Reset();
    }

    public void Reset() {
        Selector.enabled = false;
        isMoving = false;
        // moveQueue is created only in Init, so Reset must cope with it being null.
        if (moveQueue != null) {
            moveQueue.Clear();
        }
        isDelaying = false;
    }

    void Update () {
		if (isMoving) {
            // The step grows each frame while MoveChip lerps from the current position, so motion
            // eases out: at speed 2 and 60 fps the first frame covers about 3% of the gap and the
            // second about 7% of what remains.
            moveChipLerpStep += Time.deltaTime * MoveChipLerpSpeed;            
            MoveChip(moveChipLerpStep, isMovingLine);
		} else if (moveQueue.Count > 0 && !isDelaying) {
		    var move = moveQueue.Dequeue();
		    StartCoroutine(StartMovingWithDelay(move.NewPos, move.Line, move.NumInRow));
		}
	}

    public int Pos
    {
        get { return model.Pos; }        
    }

    public int CPos {
        get { return model.CPos; }        
    }
    
    public int Player {
        get {
            return model.Player;
        }
    }

    public void Init(ChipModel model) {
        this.model = model;
        this.name = model.Name;
        this.model.view = this;
        isDelaying = false;
        moveQueue = new Queue<PartialMove>();
        this.model.OnSelected += HandleOnSelected;
        isInited = true;
    }

    void HandleOnSelected(object sender, SelectEventArgs e)
    {
        Selector.enabled = e.Selected;
    }
    
    /// <summary>
    /// Unlike StartMovingWithDelay, this starts at once and ignores num.
    /// </summary>
    public void Move(Vector3 newPos, bool line, int num)
    {
        isMovingLine = line;
        moveChipLerpStep = 0f;
        chipTargetPos = newPos;        
        if (!line) {
            // The curve is fitted from the current position, so a move started mid-flight begins
            // where the chip is.
            GetParabolaCoef(transform.position, chipTargetPos);
        }              
        isMoving = true;
    }

    public void Move(PartialMove move)
    {
        Move(move.NewPos, move.Line, move.NumInRow);
    }
	
	IEnumerator StartMovingWithDelay(Vector3 newPos, bool line, int num)
	{
        isMovingLine = line;
        moveChipLerpStep = 0f;
        chipTargetPos = newPos;
        if (!line) {
            GetParabolaCoef(transform.position, chipTargetPos);
        }
        isDelaying = true;
		// The delay grows with the entry's place in a row: MoveDelay 0.1 and NumInRow 3 wait 0.3
		// s.
		yield return new WaitForSeconds(MoveDelay * num);
        isMoving = true;
        isDelaying = false;
	}

    void MoveChip(float step, bool line)
    {
		if (Vector2.Distance(transform.position, chipTargetPos) > chipMinDist) {
            // While travelling, the target is offset by -0.01 in z; on arrival the chip snaps to
            // the exact target.
            if (line || transform.position.x == chipTargetPos.x) {
                transform.position = Vector3.Lerp(transform.position, new Vector3(chipTargetPos.x, chipTargetPos.y, chipTargetPos.z - 0.01f), step);
            } else {
                transform.position = ParabolaLerp(transform.position, new Vector3(chipTargetPos.x, chipTargetPos.y, chipTargetPos.z - 0.01f), step);
            }
        } else {
            transform.position = chipTargetPos;
            moveChipLerpStep = 0f;
            isMoving = false;
            // The model's flag is cleared too, so model and view agree that the chip has stopped.
            model.IsMoving = false;
            if (this != null) {
                audioSource.Play(); 
            }
            // OnMoved is raised only after the last queued entry, so a chain of partial moves
            // reports once; it is called without a null check, so a subscriber must be attached.
            if (moveQueue.Count == 0)
                OnMoved(this, EventArgs.Empty);
	    }
    }

    Vector3 ParabolaLerp(Vector3 from, Vector3 to, float t) {
         // Only x is interpolated; y comes from the fitted curve and z stays at -0.55 during
         // flight. From x=0 to x=4 at t=0.5, x is 2 and y is GetY(2).
         t = Mathf.Clamp01(t);
         float x = from.x + (to.x - from.x) * t;
         float y = GetY(x);
         return new Vector3(x, y, -0.55f);
    }
    
    /// <summary>
    /// Fits y = a x² + b x + c through the start, a midpoint at y = 0, and the end. When start and
    /// end share the same x, x1 - x0 is zero and the division yields no usable curve, so MoveChip
    /// slides such a move in a line.
    /// </summary>
    void GetParabolaCoef(Vector3 startPosition, Vector3 endPosition) {
      float x0 = startPosition.x;
      float y0 = startPosition.y;     
      // The middle point lies halfway in x at y = 0: from (0, -2) to (4, -2) it is (2, 0), which
      // gives a = -0.5, b = 2 and c = -2, so the chip arcs up to y = 0.
      float x1 = (endPosition.x + x0) / 2;
      float y1 = 0;
      float x2 = endPosition.x;
      float y2 = endPosition.y;     
      a = (y2 - (x2 * (y1 - y0) + x1 * y0 - x0 * y1) / (x1 - x0)) / (x2 * (x2 - x0 - x1) + x0 * x1);
      b = (y1 - y0) / (x1 - x0) - a * (x0 + x1);
      c = (x1 * y0 - x0 * y1) / (x1 - x0) + a * x0 * x1;
    }

    float GetY(float x) {
      return (a * x * x + b * x + c);
    }   

    public bool Select {
        get {
            return model.Select;
        }
    }

    void OnDestroy()
    {
        // Unsubscribes so that the model no longer calls into a destroyed view.
        model.OnSelected -= HandleOnSelected;
    }
}
