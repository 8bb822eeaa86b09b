using ru.evrevex.logic;
using UnityEngine;

public interface IGameComponent {
}

/// <summary>
/// A scene component driven by an AssignerBase on the same object; it reports back through OnResult.
/// </summary>
public abstract class GameComponentBase : MonoBehaviour {

	public abstract event DLogicEvent OnResult;

	public virtual void Show(params object[] args) {
	}

	public virtual void Hide(params object[] args) {
	}
}
