// Stand-in for the iTween tweening plug-in in the game's copy (RalriVik.iTween, with its added
// nIndex and onCompleteHandle): only "move to" is implemented. A tween is a component on the
// moved GameObject; it goes to "position" over "time", or along "path" at "speed" (or over
// "time"), with linear easing, after "delay", in world or local ("islocal") space, then calls
// onCompleteHandle(nIndex) and removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalriVik
{
    public class iTween : MonoBehaviour
    {
        public enum EaseType
        {
            linear
        }

        /// <summary>Only a single run is supported.</summary>
        public enum LoopType
        {
            once
        }

        /// <summary>Set by the game to tell its tweens apart; passed to onCompleteHandle.</summary>
        public int nIndex;
        public Action<int> onCompleteHandle;

        Hashtable args;
        readonly List<Vector3> points = new List<Vector3>();
        float duration;
        float elapsed;
        bool isLocal;
        bool orientToPath;

        /// <summary>Builds a Hashtable from key, value pairs.</summary>
        public static Hashtable Hash(params object[] args)
        {
            Hashtable hash = new Hashtable(args.Length / 2);
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                hash[args[i]] = args[i + 1];
            }
            return hash;
        }

        /// <summary>Lower-cases the keys and turns int and double values into float.</summary>
        public static Hashtable CleanArgs(Hashtable args)
        {
            Hashtable clean = new Hashtable(args.Count);
            foreach (DictionaryEntry e in args)
            {
                object value = e.Value is int || e.Value is double ? Convert.ToSingle(e.Value) : e.Value;
                clean[e.Key.ToString().ToLowerInvariant()] = value;
            }
            return clean;
        }

        public static void MoveTo(GameObject target, Hashtable args)
        {
            args = CleanArgs(args);
            args["type"] = "move";
            args["method"] = "to";
            Launch(target, args);
        }

        /// <summary>Adds the tween to target; it starts on the target's next frame.</summary>
        public static iTween Launch(GameObject target, Hashtable args)
        {
            iTween tween = target.AddComponent<iTween>();
            tween.args = args;
            return tween;
        }

        void Start()
        {
            isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
            orientToPath = args.ContainsKey("orienttopath") && (bool)args["orienttopath"];
            elapsed = -Number("delay", 0);
            Vector3 current = CurrentPosition();
            if (args.ContainsKey("path"))
            {
                if (!args.ContainsKey("movetopath") || (bool)args["movetopath"])
                {
                    points.Add(current);
                }
                if (args["path"] is Transform[])
                {
                    foreach (Transform t in (Transform[])args["path"])
                    {
                        points.Add(isLocal ? t.localPosition : t.position);
                    }
                }
                else
                {
                    points.AddRange((Vector3[])args["path"]);
                }
            }
            else
            {
                points.Add(current);
                points.Add(args.ContainsKey("position") ? (Vector3)args["position"] : current);
            }
            duration = args.ContainsKey("time") || !args.ContainsKey("speed")
                ? Number("time", 1f)
                : PathLength() / Number("speed", 1f);
        }

        void Update()
        {
            elapsed += Time.deltaTime;
            if (elapsed < 0)
            {
                return;
            }
            float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
            Vector3 before = transform.position;
            Place(PointAt(t * PathLength()));
            Vector3 moved = transform.position - before;
            if (orientToPath && moved.sqrMagnitude > 0)
            {
                transform.LookAt(transform.position + moved);
            }
            if (t >= 1f)
            {
                Destroy(this);
                if (onCompleteHandle != null)
                {
                    onCompleteHandle(nIndex);
                }
            }
        }

        float Number(string key, float fallback)
        {
            return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
        }

        Vector3 CurrentPosition()
        {
            return isLocal ? transform.localPosition : transform.position;
        }

        void Place(Vector3 p)
        {
            if (isLocal)
            {
                transform.localPosition = p;
            }
            else
            {
                transform.position = p;
            }
        }

        float PathLength()
        {
            float length = 0;
            for (int i = 1; i < points.Count; i++)
            {
                length += Vector3.Distance(points[i - 1], points[i]);
            }
            return length;
        }

        /// <summary>The point at the given distance along the path (linear between its points).</summary>
        Vector3 PointAt(float distance)
        {
            for (int i = 1; i < points.Count; i++)
            {
                float segment = Vector3.Distance(points[i - 1], points[i]);
                if (distance <= segment && segment > 0)
                {
                    return Vector3.Lerp(points[i - 1], points[i], distance / segment);
                }
                distance -= segment;
            }
            return points.Count > 0 ? points[points.Count - 1] : CurrentPosition();
        }
    }
}
