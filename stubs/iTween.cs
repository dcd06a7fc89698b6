// Stand-in for the iTween animation library: a small working replacement for the calls the game makes.
// Hash builds the argument table; ScaleTo and ScaleFrom tween the target's localScale over "time"
// seconds of game time, with an "easeInCubic" ease or a linear one.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 _from;
    private Vector3 _to;
    private float _time;
    private float _elapsed;
    private string _easeType;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Tweens from the current scale to the one given.</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var current = target.transform.localScale;
        Launch(target, current, Read(args, current), args);
    }

    /// <summary>Jumps to the scale given and tweens back to the current one.</summary>
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        var current = target.transform.localScale;
        var from = Read(args, current);
        target.transform.localScale = from;
        Launch(target, from, current, args);
    }

    private static Vector3 Read(Hashtable args, Vector3 current)
    {
        return new Vector3(Axis(args, "x", current.x), Axis(args, "y", current.y), Axis(args, "z", current.z));
    }

    private static float Axis(Hashtable args, string key, float current)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : current;
    }

    private static void Launch(GameObject target, Vector3 from, Vector3 to, Hashtable args)
    {
        foreach (var running in target.GetComponents<iTween>()) Destroy(running);
        var tween = target.AddComponent<iTween>();
        tween._from = from;
        tween._to = to;
        tween._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween._easeType = args.ContainsKey("easetype") ? args["easetype"].ToString() : "linear";
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        float t = _time <= 0f ? 1f : Mathf.Clamp(_elapsed / _time, 0f, 1f);
        float eased = _easeType == "easeInCubic" ? t * t * t : t;
        transform.localScale = Vector3.Lerp(_from, _to, eased);
        if (t >= 1f) Destroy(this);
    }
}
