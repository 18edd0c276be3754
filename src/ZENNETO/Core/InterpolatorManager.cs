/*
 * Eases the local position, rotation and scale of GameObjects toward targets over
 * interpolationTime milliseconds. addObject takes the current value as the start and the given
 * value as the end, and replaces any pending target for the same object and property. Update then
 * lerps each target once per frame by elapsed time and drops it when it reaches the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZENNETO.Core
{
    /*
     * Déplace les transforms vers leur cible au fil des frames, sur la durée d'interpolation
     * fixée par le serveur (CHANGE_INTERPOLATION_TIME, en millisecondes).
     */
    public class InterpolatorManager : MonoBehaviour
    {
        public enum TYPE
        {
            LOCAL_POSITION,
            LOCAL_ROTATION,
            LOCAL_SCALE
        }

        private class Target
        {
            public GameObject go;
            public TYPE type;
            public float startTime;
            public Vector3 fromVector, toVector;
            public Quaternion fromRotation, toRotation;
        }

        /// <summary>
        /// In milliseconds; ZENNETOReceiver overwrites it from the server, and zero or less makes
        /// every target jump straight to its end.
        /// </summary>
        public static int interpolationTime = 100;
        private static readonly List<Target> targets = new List<Target>();

        public static void addObject(TYPE type, GameObject go, Vector3 value)
        {
            // Any type other than LOCAL_POSITION reads the scale, so a vector target of another
            // type starts from the scale.
            Vector3 from = type == TYPE.LOCAL_POSITION ? go.transform.localPosition : go.transform.localScale;
            add(new Target { go = go, type = type, fromVector = from, toVector = value });
        }

        public static void addObject(TYPE type, GameObject go, Quaternion value)
        {
            add(new Target { go = go, type = type, fromRotation = go.transform.localRotation, toRotation = value });
        }

        private static void add(Target target)
        {
            target.startTime = Time.time;
            // Only one target per object and property is kept; a new one restarts the timing from
            // the object's current value.
            targets.RemoveAll(t => t.go == target.go && t.type == target.type);
            targets.Add(target);
        }

        void Update()
        {
            // A copy is iterated because finished targets are removed from the list inside the
            // loop.
            foreach (Target target in targets.ToArray())
            {
                // Example: at 100 ms, a target started 0.05 s ago gives 0.05 * 1000 / 100 = 0.5,
                // halfway; Lerp clamps anything past 1 to the end value.
                float progress = interpolationTime <= 0 ? 1 : (Time.time - target.startTime) * 1000f / interpolationTime;
                Transform transform = target.go.transform;
                if (target.type == TYPE.LOCAL_POSITION)
                {
                    transform.localPosition = Vector3.Lerp(target.fromVector, target.toVector, progress);
                }
                else if (target.type == TYPE.LOCAL_SCALE)
                {
                    transform.localScale = Vector3.Lerp(target.fromVector, target.toVector, progress);
                }
                else
                {
                    transform.localRotation = Quaternion.Lerp(target.fromRotation, target.toRotation, progress);
                }
                // A finished target has already been set to its end value above, so the object
                // stops exactly on it before the entry is dropped.
                if (progress >= 1)
                {
                    targets.Remove(target);
                }
            }
        }
    }
}
