// Stand-in for the iTween animation library: each tween is a component on the GameObject it moves
// or scales. It waits its delay, eases from the values it finds then to the ones asked for, and at
// the end sends its "oncomplete" message (to "oncompletetarget", else its own GameObject) and goes.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// The stub's enum holds only four of iTween's ease types. An ease given as a string outside
    /// these four leaves the default ease in place, where iTween would accept any of its own ease
    /// names.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutQuad,
        easeOutBack
    }

    private enum Kind
    {
        MoveTo,
        MoveBy,
        ScaleTo
    }

    private static readonly List<iTween> _running = new List<iTween>();

    private Kind _kind;
    private Hashtable _args;
    private string _name;
    private float _time = 1f;
    private float _delay;
    private Ease _ease = Ease.OutExpo;
    private float _waited;
    private float _elapsed;
    private bool _begun;
    private bool _finished;
    private Vector3 _from;
    private Vector3 _to;
    private float _last;

    public static Hashtable Hash(params object[] args)
    {
        // An odd count of arguments throws here, unlike iTween, which logs an error and returns
        // null.
        if (args.Length % 2 != 0)
        {
            throw new ArgumentException("iTween.Hash needs key and value pairs");
        }

        var table = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }

        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveTo, args);
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveBy, args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.ScaleTo, args);
    }

    public static void Stop(GameObject target)
    {
        StopWhere(target, null);
    }

    public static void StopByName(GameObject target, string name)
    {
        StopWhere(target, name);
    }

    private static void StopWhere(GameObject target, string name)
    {
        _running.RemoveAll(t => t == null);
        foreach (iTween tween in _running.ToArray())
        {
            if (tween.gameObject == target && (name == null || tween._name == name))
            {
                tween.End();
            }
        }
    }

    private static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = args;
        tween._name = Arg("name", args) as string;
        tween._time = Number("time", args, 1f);
        tween._delay = Number("delay", args, 0f);
        object ease = Arg("easetype", args);
        EaseType parsed;
        if (ease is EaseType)
        {
            tween._ease = ToEase((EaseType)ease);
        }
        else if (ease is string && Enum.TryParse((string)ease, true, out parsed))
        {
            tween._ease = ToEase(parsed);
        }

        _running.Add(tween);
    }

    private static Ease ToEase(EaseType type)
    {
        Ease ease;
        string name = type.ToString();
        return Enum.TryParse(name.StartsWith("ease") ? name.Substring(4) : name, true, out ease) ? ease : Ease.OutExpo;
    }

    private static object Arg(string key, Hashtable args)
    {
        foreach (DictionaryEntry entry in args)
        {
            if (string.Equals(entry.Key as string, key, StringComparison.OrdinalIgnoreCase))
            {
                return entry.Value;
            }
        }

        return null;
    }

    private static float Number(string key, Hashtable args, float fallback)
    {
        object value = Arg(key, args);
        return value == null ? fallback : Convert.ToSingle(value);
    }

    // The target vector: the given one with the single axes x, y, z put in.
    private Vector3 Goal(Vector3 goal)
    {
        goal.x = Number("x", _args, goal.x);
        goal.y = Number("y", _args, goal.y);
        goal.z = Number("z", _args, goal.z);
        return goal;
    }

    private void Begin()
    {
        switch (_kind)
        {
            case Kind.MoveTo:
                _from = transform.position;
                _to = Goal(Arg("position", _args) as Vector3? ?? _from);
                break;
            case Kind.MoveBy:
                _to = Goal(Vector3.zero);
                break;
            case Kind.ScaleTo:
                _from = transform.localScale;
                _to = Goal(Arg("scale", _args) as Vector3? ?? _from);
                break;
        }
    }

    private void Apply(float e)
    {
        switch (_kind)
        {
            case Kind.MoveTo:
                transform.position = _from * (1 - e) + _to * e;
                break;
            case Kind.MoveBy:
                // Along the object's own axes, adding only the change since the last frame.
                Vector3 step = _to * (e - _last);
                transform.Translate(step.x, step.y, step.z);
                _last = e;
                break;
            case Kind.ScaleTo:
                transform.localScale = _from * (1 - e) + _to * e;
                break;
        }
    }

    private void Update()
    {
        if (_finished)
        {
            return;
        }

        float deltaTime = Time.deltaTime;
        if (_waited < _delay)
        {
            _waited += deltaTime;
            if (_waited < _delay - 1e-5f)
            {
                return;
            }

            deltaTime = Math.Max(0f, _waited - _delay);
        }

        if (!_begun)
        {
            _begun = true;
            Begin();
        }

        _elapsed += deltaTime;
        if (_elapsed < _time - 1e-5f)
        {
            Apply(EaseMath.Evaluate(_ease, _elapsed / _time));
            return;
        }

        if (_kind == Kind.MoveBy)
        {
            Apply(1f);
        }
        else if (_kind == Kind.MoveTo)
        {
            transform.position = _to;
        }
        else
        {
            transform.localScale = _to;
        }

        End();
        string message = Arg("oncomplete", _args) as string;
        if (message != null)
        {
            // The engine's message reaches every script on the object, at any access level.
            var receiver = Arg("oncompletetarget", _args) as GameObject;
            (receiver != null ? receiver : gameObject).SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void End()
    {
        _finished = true;
        _running.Remove(this);
        Destroy(this);
    }
}
