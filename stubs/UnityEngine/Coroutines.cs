// Stand-in for the Unity engine's coroutines and their yield instructions, run by EngineHost's
// frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A running coroutine; yielding it waits until it ends.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour _owner;
        internal object _waitingFor;
        internal int _frame;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }
    }

    /// <summary>
    /// Base of the values a coroutine yields to wait.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Waits until the end of the frame, after LateUpdate.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A wait that lasts while keepWaiting is true.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Waits for a time; here real time goes as frame time.
    /// </summary>
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _end;

        public WaitForSecondsRealtime(float time)
        {
            _end = Time.time + time;
        }

        public override bool keepWaiting => Time.time < _end;
    }

    /// <summary>
    /// Waits while the condition holds.
    /// </summary>
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    /// <summary>
    /// Waits until the condition holds.
    /// </summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    /// <summary>
    /// The progress of a scene load or unload; yielding it waits until it is done.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// Base of every script: coroutines.
    /// </summary>
    public partial class MonoBehaviour
    {
        /// <summary>
        /// Runs the routine at once up to its first yield, then on from each wait.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            EngineHost.Coroutines.Add(coroutine);
            EngineHost.Step(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Stops a routine: it resumes no more.
        /// </summary>
        public void StopCoroutine(Coroutine routine) => routine._done = true;

        /// <summary>
        /// Starts the routine of this script named, private ones too.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            System.Reflection.MethodInfo method = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        /// <summary>
        /// Calls a method of this script by name once the time has passed.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeAfter(methodName, Time.time + time));
        }

        private IEnumerator InvokeAfter(string methodName, float dueTime)
        {
            while (Time.time < dueTime)
            {
                yield return null;
            }
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }
    }
}
