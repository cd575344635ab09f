using System;
using System.Collections;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// The program's root object "[ProgramRoot]", kept across scene loads. Long-lived objects
    /// (the client proxy, the local player root, managers) are parented under it, and coro runs
    /// the coroutines that are not tied to a screen.
    /// </summary>
    public static class Root
    {
        /// <summary>
        /// Component on the root that only hosts coroutines and delayed calls.
        /// </summary>
        public class CoroutineHost : MonoBehaviour
        {
        }

        private static GameObject s_node;
        private static CoroutineHost s_coro;

        /// <summary>
        /// Creates the root once; later calls do nothing.
        /// </summary>
        public static void Initialize()
        {
            if (s_node != null)
            {
                return;
            }
            s_node = GameObject.Find("[ProgramRoot]");
            if (s_node == null)
            {
                s_node = new GameObject("[ProgramRoot]");
            }
            UnityEngine.Object.DontDestroyOnLoad(s_node);
            s_coro = UnityUtils.RequireComponent<CoroutineHost>(s_node);
        }

        public static GameObject node
        {
            get
            {
                Initialize();
                return s_node;
            }
        }

        public static Transform root
        {
            get
            {
                Initialize();
                return s_node.transform;
            }
        }

        public static MonoBehaviour coro
        {
            get
            {
                Initialize();
                return s_coro;
            }
        }

        /// <summary>
        /// Calls action after delay seconds of game time.
        /// </summary>
        public static Coroutine PostCall(Action action, float delay)
        {
            return coro.StartCoroutine(DoPostCall(action, delay));
        }

        private static IEnumerator DoPostCall(Action action, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                yield return null;
            }
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Calls action if set; an exception it throws is logged and not passed on, so a failing
        /// callback does not break the loader that runs it.
        /// </summary>
        public static void RunAction(Action action)
        {
            if (action == null)
            {
                return;
            }
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void RunAction<T>(Action<T> action, T arg)
        {
            if (action == null)
            {
                return;
            }
            try
            {
                action(arg);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void RunAction<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action == null)
            {
                return;
            }
            try
            {
                action(arg1, arg2);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
