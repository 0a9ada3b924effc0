// Stand-in for Unity's engine core: coroutine yield instructions, AsyncOperation and the
// SceneManagement API (scenes come from EngineHost.SceneBuilder: there are no scene files).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Waits in game time; one instance may be yielded again and again.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    /// <summary>Resumes on the first later frame on which the predicate holds.</summary>
    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly string _name;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal object _wait;
        internal int _yieldFrame;
        internal double _resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            _owner = owner;
            _name = name;
            _stack.Push(routine);
        }
    }

    /// <summary>A scene load: progress reaches 0.9 a frame after it starts and stays there until
    /// allowSceneActivation is true; the scene then switches at the next frame.</summary>
    public sealed class AsyncOperation : YieldInstruction
    {
        internal readonly string _sceneName;

        internal AsyncOperation(string sceneName) => _sceneName = sceneName;

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string _activeSceneName = "";

        public static Scene GetActiveScene() => new Scene { name = _activeSceneName };

        /// <summary>When done and allowed, destroys the scene's objects (all but DontDestroyOnLoad ones)
        /// and builds the named scene through EngineHost.SceneBuilder.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) =>
            EngineHost._sceneLoad = new AsyncOperation(sceneName);
    }
}
