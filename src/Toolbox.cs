using UnityEngine;
using UnityEngine.Events;
using HM;

public class Toolbox : Singleton<Toolbox>
{
	/// <summary>
	/// The game manager.
	/// </summary>
	public StatePersister statePersister;
    public SoundManager soundManager;
    public InAppManager inAppManager;
	public GameCenterManager gameCenterManager;
	/// <summary>
	/// A protected constructor keeps other code from creating instances, so access goes through
	/// Instance.
	/// </summary>
	protected Toolbox () {} // guarantee this will be always a singleton only - can't use the constructor!
}
