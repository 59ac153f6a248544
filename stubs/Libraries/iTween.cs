// Stand-in for the iTween animation library: MoveBy, ScaleTo and ValueTo run through the DOTween
// stand-in over the host's frames, and ValueTo calls the named onupdate and oncomplete methods.
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class iTween
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInElastic, easeInOutQuint }
    public enum LoopType { none, loop, pingPong }

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return h;
    }

    static float F(Hashtable h, string k, float d = 0f) { return h.ContainsKey(k) ? System.Convert.ToSingle(h[k]) : d; }

    public static void MoveBy(GameObject target, Hashtable h)
    {
        float y = F(h, "y"), x = F(h, "x");
        Transform t = target.transform;
        // The position jumps once, by the full x and y, when the time ends, unlike iTween, which
        // moves the object along over that time; no easetype is read.
        DOTween.Float(() => 0f, p => { }, 1f, F(h, "time", 1f)).SetDelay(F(h, "delay"))
            .OnComplete(() => t.localPosition = new Vector3(t.localPosition.x + x, t.localPosition.y + y, t.localPosition.z));
    }

    public static void ScaleTo(GameObject target, Hashtable h)
    {
        target.transform.DOScale(h.ContainsKey("scale") ? (Vector3)h["scale"] : Vector3.one, F(h, "time", 1f)).SetDelay(F(h, "delay"));
    }

    public static void ValueTo(GameObject target, Hashtable h)
    {
        var updateTarget = (h["onupdatetarget"] as GameObject) ?? target;
        var behaviours = updateTarget.GetComponentsInChildren<MonoBehaviour>();
        System.Action<string, object> send = (method, arg) =>
        {
            if (method == null) return;
            foreach (var b in behaviours)
            {
                var m = b.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (m != null) m.Invoke(b, new[] { System.Convert.ChangeType(arg, m.GetParameters()[0].ParameterType) });
            }
        };
        float from = F(h, "from"), to = F(h, "to");
        DOTween.Float(() => from, v => send(h["onupdate"] as string, v), to, F(h, "time", 1f)).SetDelay(F(h, "delay"))
            .OnComplete(() => send(h["oncomplete"] as string, h["oncompleteparams"]));
    }
}
