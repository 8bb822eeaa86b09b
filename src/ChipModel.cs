/*
 * Holds one chip's state and tells its view when the selection changes. Opt-in JSON serialization
 * writes only Pos, CPos, Player and Name, so Select, IsMoving and the view link exist only at
 * runtime. Setting Select raises OnSelected, and ChipView.Init subscribes to it so that the
 * selector sprite follows the model.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class ChipModel
{
    /// <summary>
    /// Both positions start at -1 until they are assigned.
    /// </summary>
    int pos = -1;
    int cpos = -1;

    bool select;
    string name;
    bool isMoving;
	
	public ChipView view; 
	
    public ChipModel ()
    {
    }
    #region `Events`
    public delegate void SelectEventHandler(object sender, SelectEventArgs e);
    public event SelectEventHandler OnSelected;
    #endregion
    [JsonProperty]
    public int Pos {
        get {
            return pos;
        }
        set {
            pos = value;
        }
    }
    [JsonProperty]
    public int CPos {
        get {
            return cpos;
        }
        set {
            cpos = value;
        }
    }
    
    int player;
    [JsonProperty]
    public int Player {
        get {
            return player;
        }
        set {
            player = value;
        }
    }
   
    public bool Select {
        get {
            return select;
        }
        set {
            select = value;
            // The event fires on every assignment, even when the value does not change; with no
            // subscriber the call is skipped.
            if (OnSelected != null) {
                OnSelected(this, new SelectEventArgs(select));
            }
        }
    }
    [JsonProperty]
    public string Name {
        get {
            return name;
        }
        set {
            name = value;
        }
    }
    
    public bool IsMoving {
        get {
            return isMoving;
        }
        set {
            isMoving = value;
        }
    }
    
    public override string ToString ()
    {
        return string.Format ("[ChipModel: Pos={0}, CPos={1}, Player={2}, Name={3}]", 
            Pos,
            CPos,
            Player,
            Name
        );
    }
}
public class SelectEventArgs 
{
    public SelectEventArgs(bool s)
    {
        Selected = s;
    }
    public bool Selected { get; private set; }
}
