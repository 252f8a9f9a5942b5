/*
 * Keeps a registry of networked game objects keyed by string ID and keeps it in step with peers
 * through spawn, destroy, RPC and transform-sync messages. Local spawns go through
 * NetworkInstantiate or NetworkReportSpawnedObject, which build a SPAWNOBJECT message with
 * GetSpawnMessage, broadcast it, and then add the object through RegisterObject. OnMessageReceived
 * decodes spawn and destroy messages from other peers and mirrors them. Prefabs are identified on
 * the wire by their position in networkPrefabs, so every peer needs the same list in the same
 * order. Most static entry points go through the single _instance, so they need an Awake to have
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

namespace DaldeRio.Networking
{
    public class NetworkGameObjects : MonoBehaviour
    {
        /// <summary>
        /// Per-process counter appended to the owner's PeerId to form object IDs, e.g. PeerId "3"
        /// with counter 12 gives "312"; it is shared by all owners and only ever increases.
        /// </summary>
        private static int nextObjectId = 1;

        /// <summary>
        /// Order matters: an entry's index is the number sent in spawn messages.
        /// </summary>
        public List<GameObject> networkPrefabs;

        /// <summary>
        /// Reverse lookups built from networkPrefabs in Init: prefab to index for sending, index to
        /// prefab for receiving.
        /// </summary>
        private Dictionary<GameObject, int> networkPrefabsIndex;
        private Dictionary<int, GameObject> networkPrefabsMap;

        /// <summary>
        /// Every registered object, local or remote, by network ID.
        /// </summary>
        private Dictionary<string, NetworkGameObject> instantiatedObjects;

        /// <summary>
        /// Filled only by SendSpawnObjectMessage, so it holds IDs spawned from this process, not
        /// those received from peers, and it is what SyncGameObjectsToPeer replays.
        /// </summary>
        private Dictionary<string, int> objectIdAndPrefabId;

        private static NetworkGameObjects _instance;

        /// <summary>
        /// Raised by RegisterObject after the object's OnNetworkAwake.
        /// </summary>
        public static event System.Action<NetworkGameObject> OnObjectSpawned;

        public static NetworkGameObjects Instance
        {
            get
            {
                return _instance;
            }
        }

        void Awake()
        {
            // A second instance destroys its own GameObject and does not replace or re-run Init on
            // the existing one.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
            }

            if (_instance == null)
            {
                _instance = this;
                Init();
            }
        }

        void Init()
        {
            // Subscribes to the static event, so OnDestroy must unsubscribe or a destroyed
            // instance would keep getting messages.
            NetworkGameHandler.OnMessageReceived += OnMessageReceived;

            // Build prefab indexes
            networkPrefabsIndex = new Dictionary<GameObject, int>();
            networkPrefabsMap = new Dictionary<int, GameObject>();

            instantiatedObjects = new Dictionary<string, NetworkGameObject>();
            objectIdAndPrefabId = new Dictionary<string, int>();

            // A prefab listed twice keeps its last index in networkPrefabsIndex, while both
            // indexes map back to it.
            for (int i = 0; i < networkPrefabs.Count; i++)
            {
                GameObject go = networkPrefabs[i];
                networkPrefabsIndex[go] = i;
                networkPrefabsMap[i] = go;
            }
        }

        public void OnDestroy()
        {
            NetworkGameHandler.OnMessageReceived -= OnMessageReceived;

            if(_instance == this)
            {
                _instance = null;
            }
        }


        void OnMessageReceived(string sender, NetworkReader reader)
        {
            if (NetworkGameHandler.debug > 9)
                Debug.Log("message received from:" + sender);

            // Broadcasts can come back to the sender; its own spawns and destroys are already
            // applied locally.
            if (sender != NetworkGameHandler.Instance.GetSelf().PeerId)
            {
                // The type byte is peeked through Data[0] and then consumed with ReadByte so the
                // following reads line up with the field order written by GetSpawnMessage.
                if (reader.Data[0] == MessageConstants.SPAWNOBJECT) // Spawn object
                {
                    reader.ReadByte();
                    int idx = reader.ReadInt();
                    string oid = reader.ReadString();
                    string ownerId = reader.ReadString();

                    // A repeated spawn for a known ID is dropped before the rest of the message is
                    // read.
                    if(instantiatedObjects.ContainsKey(oid))
                    {
                        return;
                    }

                    Vector3 pos = reader.ReadVector3();
                    // Rotation travels as Euler angles and is rebuilt here.
                    Quaternion rot = Quaternion.Euler(reader.ReadVector3());

                    // The index is used directly; a value outside networkPrefabs throws
                    // KeyNotFoundException.
                    GameObject obj = GameObject.Instantiate(networkPrefabsMap[idx], pos, rot);

                    obj.SetActive(true);
                    obj.name = networkPrefabsMap[idx].name + "_networkClone_" + oid;

                    NetworkGameObject no = obj.GetComponent<NetworkGameObject>();
                    if (no == null)
                        no = obj.AddComponent<NetworkGameObject>();

                    // The owner must already be a connected player; otherwise the clone is
                    // destroyed and never registered.
                    var p = NetworkGameHandler.Instance.GetPlayer(ownerId);
                    if (p != null)
                    {
                        no.Owner = p;
                    }
                    else
                    {
                        Debug.LogError("Owner with PeerId: [" + ownerId + "] who owns the ObjectId: [" + oid + "] not found in connected players, Instantiation failed, destroying object....");
                        Destroy(obj);
                        return;
                    }

                    no.ID = oid;
                    RegisterObject(no);

                    if (NetworkGameHandler.debug > 0)
                    {
                        Debug.Log("Creating an object with ID: " + oid);
                    }
                }
                else if (reader.Data[0] == MessageConstants.DESTROYOBJECT) // Destroy object
                {
                    reader.ReadByte();
                    string oid = reader.ReadString();
                    // The sender's delay is reused so both sides remove the object at the same
                    // relative time.
                    float delay = reader.ReadFloat();


                    Debug.Log("Destroying an object with ID: " + oid + " with delay: " + delay);
                    NetworkGameObject obj;

                    if (instantiatedObjects.TryGetValue(oid, out obj))
                    {
                        GameObject.Destroy(obj.gameObject, delay);
                    }
                    else
                    {
                        Debug.LogError("No such object to destroy:" + oid);
                    }
                }
            }
        }

        // Used by players joining late to receive the objects that were spawned earlier
        public void SyncGameObjectsToPeer(string peerID)
        {
            // Replays only IDs in objectIdAndPrefabId with their current position and rotation,
            // not the spawn pose; remote-owned objects received earlier are not included.
            foreach (var objIdPrefabIdx in SpawnedObjIdWithPrefabIdx)
            {
                var idx = objIdPrefabIdx.Value;
                var oid = objIdPrefabIdx.Key;

                var obj = CurrentlySpawnedObejcts[oid].gameObject;

                var transform = obj.gameObject.transform;

                var data = GetSpawnMessage(networkPrefabs[idx], oid, CurrentlySpawnedObejcts[oid].Owner, transform.position, transform.rotation);
                // peerID must parse as an Int32, or Int32.Parse throws.
                NetworkGameHandler.SendMessageToPeer(Int32.Parse(peerID), true, data);
            }
        }

        /// <summary>
        /// Only destroys; entries remain in both dictionaries until UnregisterObjectOnDestroy is
        /// called for them.
        /// </summary>
        public void ClearGameObjectsOfPeer(string peerID)
        {
            foreach (var obj in instantiatedObjects)
            {
                if (obj.Value.Owner.PeerId == peerID)
                {
                    Destroy(obj.Value.gameObject);
                }
            }
        }




        /// <summary>
        /// 
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="player">If player is null then this player will be the owner</param>
        /// <returns></returns>
        public static GameObject NetworkInstantiate(GameObject prefab, Vector3 position, Quaternion rotation, NetworkPlayer player = null)
        {

            // Outside a network game the object is instantiated locally only
            if (NetworkGameHandler.Instance.gameState == NetworkGameHandler.GameState.None)
            {
                // Any NetworkGameObject on the copy is disabled so it does not act as a networked
                // object.
                GameObject obj = Instantiate(prefab, position, rotation);
                NetworkGameObject ngo = obj.GetComponent<NetworkGameObject>();
                if(ngo != null && ngo.enabled)
                {
                    ngo.enabled = false;
                }

                return obj;
            }





            // Only prefabs in networkPrefabs can be spawned over the network; others log and
            // return null with nothing instantiated.
            if (!_instance.networkPrefabsIndex.ContainsKey(prefab))
            {
                Debug.LogError("No prefab registered: " + prefab + " in NetworkGameObjects");
                return null;
            }

            GameObject gameObject = GameObject.Instantiate(prefab, position, rotation);
            gameObject.SetActive(true);

            NetworkPlayer owner = player != null ? player : NetworkGameHandler.Instance.GetSelf();

            // The spawn message goes out before the local component is registered; the ID comes
            // from SendSpawnObjectMessage.
            string id = SendSpawnObjectMessage(owner, prefab, position, rotation);

            NetworkGameObject networkObject = gameObject.GetComponent<NetworkGameObject>();
            if (networkObject == null)
                networkObject = gameObject.AddComponent<NetworkGameObject>();

            networkObject.Owner = owner;
            networkObject.ID = id;

            RegisterObject(networkObject);

            return gameObject;
        }

        /// <summary>
        /// For an object that already exists in the scene: announces it as a copy of networkPrefab
        /// owned by this peer and registers it under a new ID. networkPrefab must be registered, or
        /// the index lookup in GetSpawnMessage throws.
        /// </summary>
        public static void NetworkReportSpawnedObject(GameObject obj, GameObject networkPrefab)
        {
            NetworkPlayer owner = NetworkGameHandler.Instance.GetSelf();
            Debug.Log("NetworkGameObjects: Self: " + owner.PeerId);

            string id = SendSpawnObjectMessage(owner, networkPrefab, obj.transform.position, obj.transform.rotation);

            NetworkGameObject networkObject = obj.GetComponent<NetworkGameObject>();
            if (networkObject == null)
                networkObject = obj.AddComponent<NetworkGameObject>();

            networkObject.Owner = owner;
            networkObject.ID = id;

            RegisterObject(networkObject);
        }

        public static string SendSpawnObjectMessage(NetworkPlayer owner, GameObject prefab, Vector3 position, Quaternion rotation)
        {
            // String concatenation, not addition: the counter's digits are appended to the PeerId.
            string id = owner.PeerId + nextObjectId;

            if (NetworkGameHandler.debug > 0)
            {
                Debug.Log("Created an object with ID: " + id);
            }

            nextObjectId++;

            byte[] spawnMessage =
            GetSpawnMessage(prefab, id, owner, position, rotation);

            // Dictionary.Add throws on an ID that is already present.
            _instance.objectIdAndPrefabId.Add(id, _instance.networkPrefabsIndex[prefab]);

            Debug.Log("Sending SPAWNOBJECT message of size: " + spawnMessage.Length);
            NetworkGameHandler.SendMessageToAll(true, spawnMessage);

            return id;
        }


        public static void RegisterObject(NetworkGameObject obj)
        {
            // Duplicates are logged and skipped, so OnNetworkAwake and OnObjectSpawned fire once
            // per ID.
            if (_instance.instantiatedObjects.ContainsKey(obj.ID))
            {
                Debug.LogError("Object with id: " + obj.ID + " already registered");
                return;
            }
            Debug.Log("Registering object with id:" + obj.ID);
            _instance.instantiatedObjects.Add(obj.ID, obj);

            obj.OnNetworkAwake();
            if (OnObjectSpawned != null)
                OnObjectSpawned(obj);
        }

        public static void NetworkDestroy(GameObject gameObject, float delay = 0.0f)
        {
            // Without a NetworkGameObject the object is only destroyed locally, and no message is
            // sent.
            NetworkGameObject obj = gameObject.GetComponent<NetworkGameObject>();
            if (obj == null)
            {
                Debug.Log("Object " + gameObject + " was not instantiated as NetworkGameObjects.NetworkInstantiate", gameObject);
                GameObject.Destroy(gameObject);
                return;
            }

            // Set before the Destroy call so the component can tell a network destroy apart during
            // teardown.
            obj.destroying = true;

            Debug.Log("Sending Destroy object " + obj.ID + " message !");

            NetworkWriter writer = new NetworkWriter(32);
            writer.Write(MessageConstants.DESTROYOBJECT);
            writer.Write(obj.ID);
            writer.Write(delay);

            // When selfDestroying is set the local Destroy is skipped, but peers are still told to
            // destroy their copies.
            if (!obj.selfDestroying)
                GameObject.Destroy(gameObject, delay);

            NetworkGameHandler.SendMessageToAll(true, writer.ToArray());
        }

        public static void UnregisterObjectOnDestroy(NetworkGameObject gameObject)
        {
            _instance.instantiatedObjects.Remove(gameObject.ID);
            _instance.objectIdAndPrefabId.Remove(gameObject.ID);
        }

        /// <summary>
        /// Reads OBJECTRPC messages in the order SendRPC writes them: type byte, ID, method name,
        /// parameter array.
        /// </summary>
        public static void ObjectRPC(NetworkReader reader)
        {
            reader.ReadByte();
            string id = reader.ReadString();
            string method = reader.ReadString();

            if (NetworkGameHandler.debug > 1)
                Debug.Log("Received RPC for: " + id + " method: " + method);

            object[] parameters = reader.ReadArray();

            NetworkGameObject obj;

            if (Instance != null && Instance.instantiatedObjects.TryGetValue(id, out obj))
            {
                // With no parameters, or when reflection finds no match, falls back to
                // SendMessage, which hands the whole array to the receiver as a single argument.
                if (parameters.Length == 0 || !InvokeRpc(obj, method, parameters))
                    obj.SendMessage(method, parameters);
            }
            else
            {
                Debug.LogError("Key: " + id + " is not present in Instantiated Objects");
            }
        }

        /// <summary>
        /// Matches by name and parameter count only, so types are not checked and a mismatch throws
        /// from Invoke. The break leaves only the inner loop, so each component with a match is
        /// invoked once. Returns true if any component was invoked.
        /// </summary>
        private static bool InvokeRpc(NetworkGameObject obj, string method, object[] parameters)
        {
            bool invoked = false;
            foreach (MonoBehaviour mb in obj.GetComponents<MonoBehaviour>())
            {
                // GetComponents can return null entries for components whose script is missing.
                if (mb == null)
                    continue;
                foreach (MethodInfo mi in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (mi.Name == method && mi.GetParameters().Length == parameters.Length)
                    {
                        mi.Invoke(mb, parameters);
                        invoked = true;
                        break;
                    }
                }
            }
            return invoked;
        }

        public void SendRPC(string id, string method, object[] parameters)
        {
            SendRPC(id, true, method, parameters);
        }

        public void SendRPC(string id, bool isReliable, string method, object[] parameters)
        {
            if (parameters == null)
            {
                // An empty array keeps WriteArray and the receiver's Length check working.
                parameters = new object[0];
            }

            if (NetworkGameHandler.debug > 2)
                Debug.Log("Sending RPC:" + id + " m:" + method + " params size:" + parameters.Length);

            NetworkWriter writer = new NetworkWriter(256);
            writer.Write(MessageConstants.OBJECTRPC);
            writer.Write(id);
            writer.Write(method);
            writer.WriteArray(parameters);

            NetworkGameHandler.SendMessageToAll(isReliable, writer.ToArray());
        }

        public static void SyncTransform(NetworkReader data)
        {
            data.ReadByte();
            string id = data.ReadString();

            if (NetworkGameHandler.debug > 9)
                Debug.Log("SYNCTRANSFORM for: " + id);
            NetworkGameObject nao;
            if (Instance.instantiatedObjects.TryGetValue(id, out nao))
            {
                // The registered component itself must be a SyncTransform, not just another
                // component on the same object.
                SyncTransform sync = nao as SyncTransform;
                if (sync != null)
                {
                    sync.ReceiveData(data);
                }
                else
                {
                    Debug.LogError("No SyncTransform component on GameObject: " + nao.gameObject, nao);
                }
            }
            else if (NetworkGameHandler.debug > 8)
            {
                Debug.Log("SyncTransform: Object not yet created: " + id);
            }
        }

        public static void Cleanup()
        {
            if (Instance != null)
            {
                foreach (KeyValuePair<string, NetworkGameObject> iObject in Instance.instantiatedObjects)
                {
                    NetworkGameObject value = iObject.Value;
                    // The null check also skips objects Unity has already destroyed.
                    if (value != null && value.ShouldDestroyOnCleanup)
                      Destroy(value.gameObject);
                }
                // Both maps are cleared for all entries, so objects kept because
                // ShouldDestroyOnCleanup is false are no longer tracked.
                Instance.instantiatedObjects.Clear();
                Instance.objectIdAndPrefabId.Clear();
            }
        }

        /// <summary>
        /// Returns the live dictionary itself; callers that modify it change the registry.
        /// </summary>
        public Dictionary<string, int> SpawnedObjIdWithPrefabIdx
        {
            get
            {
                return objectIdAndPrefabId;
            }
        }

        public Dictionary<string, NetworkGameObject> CurrentlySpawnedObejcts
        {
            get
            {
                return instantiatedObjects;
            }
        }

        /// <summary>
        /// Field order here must match the reads in OnMessageReceived. The prefab must be
        /// registered, or the index lookup throws KeyNotFoundException.
        /// </summary>
        public static byte[] GetSpawnMessage(GameObject prefab, string networkId, NetworkPlayer owner, Vector3 position, Quaternion rotation)
        {
            NetworkWriter writer = new NetworkWriter(64);
            writer.Write(MessageConstants.SPAWNOBJECT);
            writer.Write(_instance.networkPrefabsIndex[prefab]);
            writer.Write(networkId);
            writer.Write(owner.PeerId);
            writer.Write(position);
            writer.Write(rotation.eulerAngles);

            return writer.ToArray();
        }


    }
}
