/// <summary>
/// A MonoBehaviour reached through the static Instance: the T found in the scene, else a new
/// GameObject holding a T that survives scene loads (the SDK's HM.HMSingleton does that work).
/// </summary>
public class Singleton<T> : HM.HMSingleton<T> where T : UnityEngine.MonoBehaviour
{
}
