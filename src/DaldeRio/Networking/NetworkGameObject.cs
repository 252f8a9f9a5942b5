/*
 * Gives a GameObject a network identity that NetworkGameObjects uses to address object RPCs and
 * network destruction. An object with no ID waits one frame after Start, then adopts predefinedId
 * and registers itself. Ownership decides whether a local destroy is passed on to the network.
 * OnDestroy sends a network destroy only for owned objects that have an ID and whose destroying
 * flag is false. It unregisters the object whenever the registry exists.
 */
using GameSparks.Core;
using DaldeRio.External;
using System.Collections;
using UnityEngine;

namespace DaldeRio.Networking
{
    [ExecuteInEditMode]
    public class NetworkGameObject : MonoBehaviour
    {
        public string ID;

        public string predefinedId;
        private static int nextId = 1;


        private NetworkPlayer owner;

        /// <summary>
        /// When true, OnDestroy skips sending a network destroy and leaves selfDestroying unset.
        /// </summary>
        [HideInInspector]
        public bool destroying = false;

        [HideInInspector]
        public bool selfDestroying = false;

        private bool shouldDestroyOnNetworkCleanup = true;


        public NetworkPlayer Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        public bool IsOwner()
        {
            if (owner != null)
            {
                return owner.IsOurself;
            }


            // A missing owner is logged as an error only during a network game; otherwise it just
            // counts as not owned.
            if (NetworkGameHandler.Instance.gameState != NetworkGameHandler.GameState.None)
            {
                Debug.LogError("Owner is null for " + gameObject.name);
            }
            return false;
        }

        protected virtual void OnDestroy()
        {
            if (!destroying && NetworkGameHandler.Instance != null)
            {
                selfDestroying = true;
                if (!string.IsNullOrEmpty(ID) && IsOwner())
                {
                    NetworkGameObjects.NetworkDestroy(gameObject, 0);
                }
            }

            if(NetworkGameObjects.Instance != null)
            {
                NetworkGameObjects.UnregisterObjectOnDestroy(this);
            }
        }

        public virtual void Start()
        {
            StartCoroutine(CheckRegister());
        }

        private IEnumerator CheckRegister()
        {
            // Waiting one frame gives other code the chance to assign ID; only objects still
            // without one fall back to predefinedId.
            yield return null;

            if (string.IsNullOrEmpty(ID) && string.IsNullOrEmpty(predefinedId))
            {
                Debug.Log("Both ids are null, something went wrong on Object:" + gameObject, gameObject);
            }

            if (string.IsNullOrEmpty(ID) && !string.IsNullOrEmpty(predefinedId))
            {
                Debug.Log("Setting predefined id:" + predefinedId);
                ID = predefinedId;

                NetworkGameObjects.RegisterObject(this);
            }
        }

        /// <summary>
        /// Sends an RPC (Remote Procedure Call) to all instances of this NetworkGameObject.
        /// How to use from a script:
        ///    GetComponent<NetworkGameObject>().RpcCall("SomeMethod", "Param1", "Param2");
        ///    
        /// This will call SomeMethod("Param1", "Param2") in all instances of this NetworkGameObject.
        /// </summary>
        public void RpcCall(string method, params object[] parameters)
        {
            NetworkGameObjects.Instance.SendRPC(ID, method, parameters);
        }

        /// <summary>
        /// Like RpcCall but the message is sent unreliably.
        /// </summary>
        public void RpcCallUnreliable(string method, params object[] parameters)
        {
            // The extra false argument selects unreliable delivery in this SendRPC overload.
            NetworkGameObjects.Instance.SendRPC(ID, false, method, parameters);
        }

        public virtual void OnNetworkAwake()
        {
            SendMessage("NetworkAwake", SendMessageOptions.DontRequireReceiver);
        }


        public bool ShouldDestroyOnCleanup
        {
            get
            {
                return shouldDestroyOnNetworkCleanup;
            }
            set
            {
                shouldDestroyOnNetworkCleanup = value;
            }
        }
    }
}
