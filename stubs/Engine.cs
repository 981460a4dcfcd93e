// Stand-in for the Unity engine (not Unity): the frame loop, coroutines and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the stand-in: runs frames of 1/60 s, as the engine's player loop does.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<MonoBehaviour> pendingStarts = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static string pendingScene;
        private static readonly FrameContext context = new();
        private static float physicsTime;

        public static int frameCount { get; private set; }

        public static IEnumerable<GameObject> AllObjects => objects.ToArray();

        public static IEnumerable<GameObject> SceneObjects => objects.Where(o => !Root(o).keptOnLoad).ToArray();

        private static GameObject Root(GameObject o) => o.transform.parent == null ? o : Root(o.transform.parent.gameObject);

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            frameCount++;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.timeAsDouble += Time.deltaTime;

            while (pendingStarts.Count > 0)
                foreach (var b in pendingStarts.ToArray())
                {
                    pendingStarts.Remove(b);
                    if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    b.Send("Start");
                }

            for (physicsTime += Time.deltaTime; physicsTime >= Time.fixedDeltaTime; physicsTime -= Time.fixedDeltaTime)
            {
                Each("FixedUpdate");
                foreach (var rb in objects.ToArray().Select(o => o.GetComponent<Rigidbody2D>()).Where(rb => rb != null))
                    rb.transform.position += (Vector3)(rb.linearVelocity * Time.fixedDeltaTime);
            }

            Each("Update");
            Each("LateUpdate");

            foreach (var co in coroutines.ToArray())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else co.Resume();
            }
            coroutines.RemoveAll(co => co.done);

            context.Drain();

            if (pendingScene != null) LoadNow();
        }

        private static void Each(string message)
        {
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) b.Send(message);
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count && !Application.hasQuit; i++) Frame();
        }

        public static void Seconds(float seconds) => Frames((int)Math.Round(seconds * 60));

        /// <summary>
        /// Destroys every object, kept ones too, and sets time, input and the scene back to a fresh start.
        /// </summary>
        public static void Reset()
        {
            foreach (var o in objects.ToArray()) Object.Destroy(o);
            behaviours.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            context.Drain();
            pendingScene = null;
            SceneManager.active = default;
            Time.timeScale = 1;
            Time.timeAsDouble = physicsTime = 0;
            frameCount = 0;
            Application.hasQuit = false;
            InputSystem.Keyboard.current.pressedFrame = -1;
        }

        /// <summary>
        /// Ends the frame's scene change: everything not kept is destroyed, then the new scene is announced.
        /// </summary>
        private static void LoadNow()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var o in SceneObjects) Object.Destroy(o);
            SceneManager.active = new Scene { name = name };
            SceneManager.Loaded(SceneManager.active);
        }

        /// <summary>
        /// Continuations of awaited tasks run on the frame loop, one batch a frame.
        /// </summary>
        private sealed class FrameContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> queue = new();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue((d, state));
            }

            public void Drain()
            {
                (SendOrPostCallback, object)[] batch;
                lock (queue)
                {
                    batch = queue.ToArray();
                    queue.Clear();
                }
                foreach (var (d, state) in batch)
                {
                    try { d(state); }
                    catch (Exception e) { Debug.Log(e); }
                }
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        private double resumeAt;

        private bool Ready() => routine.Current switch
        {
            WaitForSeconds => Time.timeAsDouble >= resumeAt,
            WaitUntil w => w.predicate(),
            Coroutine other => other.done,
            _ => true
        };

        internal void Resume()
        {
            try
            {
                if (!Ready()) return;
            }
            catch (Exception e)
            {
                done = true;
                Debug.Log(e);
                return;
            }
            Step();
        }

        internal void Step()
        {
            if (done) return;
            try
            {
                done = !routine.MoveNext();
                if (routine.Current is WaitForSeconds w) resumeAt = Time.timeAsDouble + w.seconds;
            }
            catch (Exception e)
            {
                done = true;
                Debug.Log(e);
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// The load happens at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        public static Scene GetActiveScene() => active;

        internal static void Loaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    }
}
