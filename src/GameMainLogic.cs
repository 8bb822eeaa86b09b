/*
 * Unity component that owns the game's logic controller. Awake builds a NardiController from this
 * component and the game name in the MainSettings component on the same object. Start hooks a
 * debug logger to the controller's global events, and each Update advances the controller by the
 * frame time.
 */
using ru.evrevex.logic;
using ru.evrevex.nardi;
using UnityEngine;

public class GameMainLogic : MonoBehaviour
{
    public string gameProducer = string.Empty;
    public string state = string.Empty;

    private ILogicControllerAdvanced controller = null;


    private bool init = false;

    public ILogicControllerAdvanced Controller
    {
        get { return this.controller; }
        protected set { this.controller = value; }
    }

    public string nameGame { get; set; }


    private void Awake()
    {
        this.Controller = this.CreateController();
    }

    private ILogicControllerAdvanced CreateController()
    {
        MainSettings ms = this.GetComponent<MainSettings>();
        return this.Controller = new NardiController(this, ms.nameGame);
    }

    private void Start()
    {
        this.Controller.OnGlobalEvent += OnGlobalEventDebug;
    }

    private void Update()
    {
        // Init is put off to the first Update, so it runs after this object's Start has subscribed
        // the debug handler; the flag makes it run once.
        if (!this.init && this.Controller != null)
        {
            this.init = !this.init;
            this.Controller.Init();
        }

        this.Controller.OnUpdate(Time.deltaTime);

        // state exposes the active logic's class name, for example "BTMenu", for inspection.
        this.state = this.Controller.Active.GetType().Name;
    }

    private void OnGlobalEventDebug(object sender, LogicEventArgs args)
    {
        Debug.LogWarning(DemoDebug.ToStringEvent(args));
    }
}
