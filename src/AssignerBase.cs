using System.Collections;
using System.Reflection;
using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// Joins a scene component to the game's controller: global events reach HandleOnGlobalEvent, the
/// results of the GameComponentBase on the same object reach HandleOnResult, and Do calls a method
/// of that component by name.
/// </summary>
public abstract class AssignerBase : MonoBehaviour {

	private GameComponentBase component;

	public ILogicControllerAdvanced Controller { get; private set; }

	void Start() {
		Controller = FindObjectOfType<GameMainLogic>().Controller;
		Controller.OnGlobalEvent += HandleOnGlobalEvent;
		component = GetComponent<GameComponentBase>();
		if (component != null)
			component.OnResult += HandleOnResult;
		StartCoroutine(WaitForActiveLogic());
	}

	/// <summary>
	/// The controller enters its first state on the first frame; _Start runs once it has one, so
	/// what _Start sends reaches a state.
	/// </summary>
	private IEnumerator WaitForActiveLogic() {
		while (Controller.Active == null)
			yield return null;
		_Start();
	}

	public virtual void _Start() {
	}

	protected abstract void HandleOnGlobalEvent(object sender, LogicEventArgs args);

	protected virtual void HandleOnResult(object sender, LogicEventArgs args) {
	}

	/// <summary>
	/// args[0] names the component's method, one that takes nothing or an object[]; an object[] in
	/// args[1] is its argument list.
	/// </summary>
	public void Do(params object[] args) {
		foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
			if (method.Name != (string)args[0])
				continue;
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length == 0) {
				method.Invoke(component, null);
				return;
			}
			if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[])) {
				method.Invoke(component, new object[] { args.Length > 1 ? args[1] as object[] : new object[0] });
				return;
			}
		}
	}

	public void SendActiveLogic(string name, params object[] args) {
		Controller.Do(name, args);
	}
}
