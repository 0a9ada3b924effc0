/*
 * Sets a 60 fps target and single touch, then loads sceneToLoad in the background with activation
 * held back. A coroutine polls progress every timeToCheckSplashAndLoad seconds until it reaches
 * 0.9, where Unity pauses such a load; Update then lets the scene activate once no splash screen
 * is showing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextSceneLoader : MonoBehaviour {

	public string sceneToLoad;
	public float timeToCheckSplashAndLoad = 0.1f;
	
	private AsyncOperation _sceneLoading;
	private bool _readyForStart = false;
	private StatePersister _sp;
	
	void Awake()
	{
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;
	}

    void Start ()
    {
		_sp = Toolbox.Instance.statePersister;
		_sceneLoading = SceneManager.LoadSceneAsync (sceneToLoad);
		_sceneLoading.allowSceneActivation = false;
		StartCoroutine(LoadSceneWaiter());
	}

	void Update()
	{
		if (_readyForStart && !Application.isShowingSplashScreen)
		{
			_sceneLoading.allowSceneActivation = true;
		}
	}
	
	System.Collections.IEnumerator LoadSceneWaiter()
	{
		while (_sceneLoading.progress < 0.9f)
		{
			yield return new WaitForSeconds(timeToCheckSplashAndLoad);
		}
		_readyForStart = true;
	}
}
