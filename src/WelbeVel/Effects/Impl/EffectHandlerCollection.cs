/*
 * Keeps effect handlers in a dictionary keyed by integer id and forwards play, pause, stop and
 * query calls to them, singly or for all at once. One of the Instantiation overloads must run
 * first to create the dictionary. Calls made before that, or with an unknown or duplicate id, are
 * dropped and reported through DebugLog, which writes to the console only while debugging is on.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Effects.Api;

namespace WelbeVel.Effects.Impl
{
    public class EffectHandlerCollection : MonoBehaviour
    {
        /// <summary>
        /// Debug messages stay on unless Instantiation(false) or SetDebug(false) is used.
        /// </summary>
        public const bool DefaultDebugState = true;

        protected bool _isDebugging;
        protected Dictionary<int, IEffectHandler> _effectHandlers;

        public virtual int Count
        {
            get
            {
                // Reads 0 before any Instantiation call.
                return _effectHandlers == null ? 0 : _effectHandlers.Count;
            }
        }

        /// <summary>
        /// Instantiate this instance with the default debug state.
        /// </summary>
        public void Instantiation()
        {
            Instantiation(DefaultDebugState);
        }

        /// <summary>
        /// Instantiate this instance with or without debugging messages
        /// </summary>
        /// <param name="debugState">Whether debug messages are showed in the console</param>
        public void Instantiation(bool debugState)
        {
            // Re-instantiating empties the old dictionary and then replaces it, so every handler
            // added earlier is lost.
            if (_effectHandlers != null) Clear();

            _effectHandlers = new Dictionary<int, IEffectHandler>();

            SetDebug(debugState);
        }

        public void Add(int id, IEffectHandler effectHandler)
        {
            // The first handler added under an id stays; a later Add with the same id is ignored.
            if (_effectHandlers.ContainsKey(id))
            {
                DebugLog("The provided id is already known, please use a different id");
                return;
            }

            if (!CheckState()) return;

            _effectHandlers.Add(id, effectHandler);
        }

        public void Remove(int id)
        {
            if (!CheckID(id)) return;
            if (!CheckState()) return;

            _effectHandlers.Remove(id);
        }

        public void Clear()
        {
            if (!CheckState()) return;

            _effectHandlers.Clear();
        }

        public bool IsPlaying(int id)
        {
            if (!CheckID(id)) return false;
            if (!CheckState()) return false;

            // False comes back for an unknown id or an uninstantiated collection as well as for an
            // idle handler.
            return _effectHandlers[id].IsPlaying;
        }

        public void Play(int id)
        {
            if (!CheckID(id)) return;
            if (!CheckState()) return;

            _effectHandlers[id].Play();
        }

        public void Play(int id, Vector3 position)
        {
            if (!CheckID(id)) return;
            if (!CheckState()) return;

            _effectHandlers[id].Play(position);
        }

        public void Play(int id, Vector3 position, Quaternion rotation)
        {
            if (!CheckID(id)) return;
            if (!CheckState()) return;

            _effectHandlers[id].Play(position, rotation);
        }

        public void Pause(int id)
        {
            if (!CheckID(id)) return;
            if (!CheckState()) return;

            _effectHandlers[id].Pause();
        }

        public void Stop(int id)
        {
            if (!CheckID(id)) return;
            if (!CheckState()) return;

            _effectHandlers[id].Stop();
        }

        public void PlayAll()
        {
            if (!CheckState()) return;

            foreach (var pair in _effectHandlers)
                Play(pair.Key);
        }

        public void PauseAll()
        {
            if (!CheckState()) return;

            foreach (var pair in _effectHandlers)
                Pause(pair.Key);
        }

        public void StopAll()
        {
            if (!CheckState()) return;

            foreach (var pair in _effectHandlers)
                Stop(pair.Key);
        }

        public int CountAlive(int id)
        {
            return _effectHandlers[id].CountAlive;
        }

        /// <summary>
        /// Can be switched at any time; only messages logged afterwards are affected.
        /// </summary>
        public void SetDebug(bool debugState)
        {
            _isDebugging = debugState;
        }

        protected void DebugLog(string message)
        {
            // Prints this component's string form in orange, followed by the message in bold,
            // using Unity rich-text tags.
            if (_isDebugging)
                Debug.Log(string.Format("<color=orange>{0}</color> - <b>{1}</b>", this, message));
        }

        protected bool CheckID(int id)
        {
            // Returns false for an id never added or already removed, so callers skip the
            // dictionary lookup that would throw.
            if (!_effectHandlers.ContainsKey(id))
            {
                DebugLog("The provided id is not known, are you sure this id is added?");
                return false;
            }

            return true;
        }

        protected bool CheckState()
        {
            // Null until an Instantiation overload runs.
            if (_effectHandlers == null)
            {
                DebugLog("EffectHandler dictionary is null, did you called any Instantiation method?");
                return false;
            }

            return true;
        }
    }
}
