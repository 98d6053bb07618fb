using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from a clean engine and a game that has not run yet: the game keeps much of
/// its state in statics (caches, singletons, the session), so they are set back to their initial
/// values, as a new page load would.
/// </summary>
public abstract class GameTest : IDisposable
{
    // The game's and the host's static fields as they were before anything ran.
    static Dictionary<FieldInfo, object> initial;
    const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

    protected GameTest()
    {
        Engine.Reset();
        ResetStatics();
    }

    /// <summary>Sets the game's statics back to their first values.</summary>
    protected static void ResetStatics()
    {
        if (initial == null)
        {
            initial = new Dictionary<FieldInfo, object>();
            foreach (Assembly a in new[] { typeof(Timer).Assembly, typeof(Scenes).Assembly })
                foreach (Type t in a.GetTypes())
                    if (!t.IsGenericTypeDefinition)
                        foreach (FieldInfo f in t.GetFields(Statics))
                            if (!f.IsLiteral && !f.IsInitOnly) initial[f] = Copy(f.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }
        else
        {
            foreach (KeyValuePair<FieldInfo, object> kv in initial)
                kv.Key.SetValue(null, Copy(kv.Value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
        }
    }

    public virtual void Dispose() { Engine.Reset(); }

    /// <summary>A deep copy of plain data (collections, the game's own objects); engine objects and types are shared.</summary>
    static object Copy(object o, Dictionary<object, object> seen)
    {
        if (o == null || o is string || o is UnityEngine.Object || o is Delegate || o is MemberInfo) return o;
        Type t = o.GetType();
        if (t.IsPrimitive || t.IsEnum) return o;
        object c;
        if (seen.TryGetValue(o, out c)) return c;
        Array a = o as Array;
        if (a != null)
        {
            Array b = (Array)a.Clone();
            seen[o] = b;
            if (a.Rank == 1) for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), seen), i);
            return b;
        }
        c = memberwise.Invoke(o, null);
        seen[o] = c;
        for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
            foreach (FieldInfo f in bt.GetFields(Fields))
                if (!f.FieldType.IsPrimitive) f.SetValue(c, Copy(f.GetValue(o), seen));
        return c;
    }

    /// <summary>Waits for the coroutine, then runs the action.</summary>
    protected static System.Collections.IEnumerator After(Coroutine c, Action then)
    {
        yield return c;
        then();
    }

    /// <summary>Registers a one-off scene and loads it, as the player loads a level.</summary>
    protected static void Load(string name, Action build)
    {
        Engine.RegisterScene(name, build);
        Engine.LoadScene(name);
    }
}
