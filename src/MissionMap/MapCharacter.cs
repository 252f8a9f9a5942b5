using UnityEngine;
using UnityEngine.AI;
using static Database;
using WelbeVel.Utility;
using WelbeVel;
using DG.Tweening;

namespace MissionMap
{
    // MapCharacter is an abstract class for all characters (ally ships, enemy ships, treasure ships) that appear in the mission map
    public abstract class MapCharacter : MonoBehaviour
    {
        public event EventManager.Event OnTargetSet;
        public float AgentSpeed = 20f;  // Required for getting agent speed before its set
        [UnityEngine.HeaderAttribute("Character Movement")]
        public float Speed;             // Movement speed
        public float Acceleration;      // Acceleration
        public float RotationSpeed;     // Rotation speed
        public float RotationMultiplier;

        [SerializeField]
        protected Transform MeshParent;

        public const float MIN_DESTINATION_DISTANCE = 1600f;

        protected float     steerInput;
        protected float     throttleInput;
        protected float     brakeInput;
        protected float     currentSpeed;   // Cached speed value
        protected float     currentRotation; // Cached rotation value
        protected float     speedIncrease;  // Speed at which ship accelerates from 0 to max speed

        protected Transform _transform;     // Cached reference to the character transform

        protected NavMeshAgent navAgent;    // Unity NavMesh component
        protected Vector3   targetPos;      // Target position
        protected bool      targetSet;      // Is there a set destination?
        protected NavMeshPath path;         // Path for given destination
        public Rigidbody Rigidbody;         // Rigidbody for ship

        protected bool paused;
        protected Vector3 pausedVelocity;
        protected Vector3 pausedAngularVelocity;

        protected Transform shipMesh;
        protected ShipInfo shipInfo;

        public float AgentAngularSpeed;

        protected Tween[] _tweens;
        protected int sailHash;
        private bool setSails = false;

        protected Vector3 startPoint;
        protected Vector3 endPoint;

        protected virtual void OnEnable()
        {
            MissionMapEvents.OnMapPaused += OnMapPaused;
        }

        protected virtual void OnDisable()
        {
            MissionMapEvents.OnMapPaused -= OnMapPaused;
        }

        //Assign transform variables and start coordinates for navAgent in NavMesh System
        protected virtual void Awake()
        {
            _transform              = transform;
            targetPos               = _transform.position;
            navAgent                = GetComponentInChildren<NavMeshAgent>();
            navAgent.speed          = AgentSpeed;
            navAgent.angularSpeed   = AgentAngularSpeed;
            // The agent's stopping distance is the square root of the squared threshold, so 1600
            // gives a radius of 40 units.
            navAgent.stoppingDistance = Mathf.Sqrt(MIN_DESTINATION_DISTANCE);
            Rigidbody               = GetComponent<Rigidbody>();
            targetSet               = false;
            // The sail parameter hash is computed once here so later SetBool calls skip the string
            // lookup.
            sailHash = Animator.StringToHash("LowerSails");
        }

        /// <summary>
        /// This waits one frame before lowering the sails, so Animators on a freshly spawned mesh
        /// have run before the bool is set. It clears the flag first so Update starts it only once
        /// per spawn.
        /// </summary>
        private System.Collections.IEnumerator SetSails()
        {
            setSails = false;
            yield return null;
            
            if(gameObject.activeSelf)
            {
                for (int i = 0; i < shipInfo.SailAnim.Length; i++)
                {
                    shipInfo.SailAnim[i].SetBool(sailHash, true);
                }
            }
        }

        protected virtual void Start() {}

        //Generate the ship mesh and place it on the map
        protected virtual void SpawnMesh(string shipId, int collisionLayerIndex, FactionType faction = FactionType.None)
        {
            // A pooled mesh is preferred. The database prefab is instantiated only when the pool
            // returns null.
            shipMesh = MissionMapEvents.RequestFromShipPool(shipId);

            if (shipMesh == null)
            {
                Database.Ship ship = Singleton<Database>.Instance.GetShip(shipId);

                if (ship != null)
                {
                    shipInfo = ship.Prefab.GetComponent<ShipInfo>();
                    if (shipInfo == null)
                        Debug.LogError("No ShipInfo component found on ship retrieved from database");

                    shipMesh = Instantiate(ship.Prefab, MeshParent).transform;
                    shipInfo = shipMesh.gameObject.GetComponent<ShipInfo>();
                    _tweens = new Tween[shipInfo.SailAnim.Length];
                    shipInfo.DisableFlag();
                }
            }
            else
            {
                //Mesh is found in the ship pool, just need to parent it
                shipMesh.SetParent(MeshParent);
            }

            // ShipInfo is re-read from the placed mesh in both branches, so pooled and new meshes
            // end up in the same state.
            shipInfo = shipMesh.GetComponent<ShipInfo>();
            if (faction != FactionType.None)
                shipInfo.SetSails(faction);

            _tweens = new Tween[shipInfo.SailAnim.Length];
            // The local transform is reset because a pooled mesh may keep offsets from its
            // previous owner.
            shipMesh.localPosition = new Vector3(0, 0, 0);
            shipMesh.localEulerAngles = new Vector3(0, 0, 0);
            shipMesh.localScale = new Vector3(1, 1, 1);
            shipMesh.gameObject.SetActive(true);
            SetMeshLayer(shipMesh.gameObject, collisionLayerIndex);

            setSails = true;
        }

        protected virtual void Update()
        {
            //Ignore rest of update when paused
            if (paused)
            {
                // The child agent is pinned to the character's origin even while paused, so it
                // cannot drift away from the rigidbody.
                navAgent.transform.localPosition = Vector3.zero;
                return;
            }

            // pathPending is checked first because remainingDistance is not valid until the path
            // has been computed.
            if (targetSet && !navAgent.pathPending && navAgent.remainingDistance <= navAgent.stoppingDistance)
            {
                // Within StoppingDistance
                OnWithinStoppingDistance();

                // Arrival needs either no path or a near-stopped body (speed below about 0.22
                // units/s). Being inside the stopping distance alone only fires
                // OnWithinStoppingDistance.
                if (!navAgent.hasPath || Rigidbody.velocity.sqrMagnitude < .05f)
                {
                    // Target reached
                    targetSet = false;
                    OnPathComplete();
                }
            }

            Navigation();

            // The agent only supplies desiredVelocity. Movement comes from the Rigidbody, so the
            // agent is snapped back every frame.
            navAgent.transform.localPosition = Vector3.zero;

            if(setSails)
                StartCoroutine(SetSails());
        }

        /// <summary>
        /// While paused, the target is only stored. OnMapPaused calls this again on resume to
        /// actually issue the destination.
        /// </summary>
        public void SetTarget(Vector3 _targetPos)
        {
            targetPos = _targetPos;
            NavAgentSetActive(true);

            if (!paused)
            {
                navAgent.SetDestination(targetPos);
                endPoint = targetPos;
            }

            targetSet = true;

            if (OnTargetSet != null)
                OnTargetSet();
        }

        public void MoveToRandomPointOnPath(Vector3 _startPoint, Vector3 _endPoint)
        {
            NavMeshPath path = new NavMeshPath();
            // The area mask -1 allows every NavMesh area.
            NavMesh.CalculatePath(_startPoint, _endPoint, -1, path);

            // When no path or only a single corner is found, the ship is placed at the start and
            // faces the end point directly.
            if (path.corners.Length < 2)
            {
                _transform.position = _startPoint;
                float angle         = Mathf.Rad2Deg * (Mathf.Atan2(_endPoint.x - _startPoint.x, _endPoint.z - _startPoint.z));
                _transform.eulerAngles = new Vector3(0, angle, 0);
            }
            else
            {
                // The integer Range is max-exclusive, so index + 1 is always a valid corner. A
                // path here always has at least two corners.
                int index       = UnityEngine.Random.Range(0, path.corners.Length - 1);
                Vector3 point   = path.corners[index] + (path.corners[index + 1] - path.corners[index]) * UnityEngine.Random.Range(0f, 1f);
                _transform.position = point;
                float angle     = Mathf.Rad2Deg * (Mathf.Atan2(path.corners[index + 1].x - point.x, path.corners[index + 1].z - point.z));
                _transform.eulerAngles = new Vector3(0, angle, 0);
            }

            startPoint = _transform.position;
            endPoint = _endPoint;
        }

        //Update ship velocity
        protected virtual void FixedUpdate()
        {
            if (paused)
                return;

            if (Rigidbody != null)
                Rigidbody.velocity = transform.forward * currentSpeed;
        }

        public virtual void OnWithinStoppingDistance() {}

        public virtual void OnPathComplete() {}

        public virtual void OnClickEvent() {}

        //Handle ship movement when traveling to a location
        protected virtual void Navigation()
        {
            // The desired velocity is converted to local space, so z is forward speed and x is the
            // sideways error used for steering.
            Vector3 dPos = transform.InverseTransformDirection(navAgent.desiredVelocity);

            float _speed = Mathf.Abs(dPos.z);

            if (_speed != currentSpeed)
            {
                currentSpeed = Mathf.Lerp(currentSpeed, _speed, Time.deltaTime * Acceleration);
            }

            // When the target is mostly behind the ship, rotation is driven by the backward
            // component, so the ship turns around instead of reversing.
            if(dPos.z < 0 && Mathf.Abs(dPos.z) > Mathf.Abs(dPos.x))
            {
                currentRotation = Mathf.Lerp(currentRotation, RotationMultiplier * dPos.z, Time.deltaTime * RotationSpeed);
            }
            else if(dPos.x != currentRotation)
            {
                currentRotation = Mathf.Lerp(currentRotation, RotationMultiplier * dPos.x, Time.deltaTime * RotationSpeed);
            }

            transform.Rotate(Vector3.up * Time.deltaTime * currentRotation);
        }

        protected void NavAgentSetActive(bool active)
        {
            // A paused agent is never toggled. Deactivating while paused just retargets to the
            // current position.
            if (paused)
            {
                // Update the agent's position manually on pause if we're in the middle of a path
                if (!active)
                    SetTarget(_transform.position);
            }
            else
                navAgent.enabled = active;
        }

        protected virtual void OnMapPaused(bool _paused)
        {
            if (_paused)
            {
                // Store current velocity
                pausedVelocity = Rigidbody.velocity;
                pausedAngularVelocity = Rigidbody.angularVelocity;
                Rigidbody.velocity = new Vector3(0, 0, 0);
                Rigidbody.angularVelocity = new Vector3(0, 0, 0);
                paused = _paused;
            }
            else
            {
                Rigidbody.velocity = pausedVelocity;
                Rigidbody.angularVelocity = pausedAngularVelocity;
                paused = _paused;
                // Resuming re-issues a pending destination, which SetTarget skips while paused.
                if (targetSet)
                    SetTarget(targetPos);
            }
        }

        protected void SetMeshLayer(GameObject go, int layerIndex)
        {
            UtilityFunctions.SetLayerRecursively(go, layerIndex);
        }
    }
}
