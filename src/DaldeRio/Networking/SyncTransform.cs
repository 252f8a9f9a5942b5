/*
 * Keeps a GameObject's local position, rotation and, for rigidbodies, velocity in step across a
 * network game. The owning instance samples its state at most dataTransferRate times per second in
 * Update, or on every physics step in FixedUpdate for the Rigidbody3D mode, and when a sampled
 * value differs from the last one sent it writes a packet of header byte, object ID and vectors
 * and hands it to DataReadyToSend, which by default broadcasts it unreliably. Other instances get
 * those vectors through ReceiveData, store them as targets and reset an interpolation fraction
 * that Update then raises toward 1, easing the transform or rigidbody toward the targets. Outside
 * a network game every Unity callback returns at once.
 */
using System;
using UnityEngine;

namespace DaldeRio.Networking {
    public class SyncTransform : NetworkGameObject {

    /// <summary>
    /// First byte of every packet this component sends, written before the object ID; ReceiveData
    /// does not read it, so whatever passes it the reader must have consumed the header and ID
    /// already.
    /// </summary>
    private const byte regularDataHeader = 25;

    /// <summary>
    /// Sender and receivers must use the same mode, because ReceiveData reads vectors in the order
    /// this mode writes them and the packet carries no mode marker.
    /// </summary>
    public SyncType syncType;

    public bool interpolateMovement = true;
    public bool interpolateRotation = true;
    public float maximumInterpolationSpeed;

    /// <summary>
    /// sendInterval is derived from this only in OnEnable, while the receiver's interpolation step
    /// reads it every frame; the Range limits only inspector editing.
    /// </summary>
    [Range(1, 30)]
    [Header("Packages per second")]
    public float dataTransferRate = 20;
    private float sendInterval;
    /// <summary>
    /// Starts at -1 so the first owner Update sends: at Time.time 0 the difference is 1 second, and
    /// with rates from 1 to 30 sendInterval is at most 1 second.
    /// </summary>
    private float lastSendTime = -1;

    private float lastSyncTime;
    /// <summary>
    /// Seconds between the two most recent packets, computed in ReceiveData.
    /// </summary>
    private float syncDelay;
    private float syncTime;
    /// <summary>
    /// Receiver-side blend factor from 0 to 1: ReceiveData resets it to 0, Update raises it, and
    /// every interpolation step uses it as the Lerp or Slerp parameter.
    /// </summary>
    private float interpolationFraction;
    private bool reliable = false;

    private byte[] data;

    private Vector3 targetSyncPosition;
    private Vector3 lastSyncPosition;
    private float positionSyncDifference;

    private Vector3 targetSyncRotation;

    /// <summary>
    /// Quaternion form of targetSyncRotation, used for blending because quaternions take the short
    /// way round, whereas lerping Euler angles from 350 to 10 degrees would swing through 340
    /// degrees.
    /// </summary>
    private Quaternion targetSyncQuaternion;

    private Vector3 targetSyncVelocity;

    private Vector3 targetSyncAngularVelocity;

    private Vector3 targetPositionDirection;

    private Transform _transform;

    /// <summary>
    /// Values sampled on the owner in the current send step, compared against the last-sent copies
    /// below.
    /// </summary>
    private Vector3 curPos = new Vector3();
    private Vector3 curEuler = new Vector3();
    private Vector3 curVelocity = new Vector3();
    private Vector3 curAngularVelocity = new Vector3();

    /// <summary>
    /// Values as of the last packet sent; the Sync methods update them, so a change is measured
    /// against what receivers were told, not against the previous frame.
    /// </summary>
    private Vector3 lastPos = new Vector3();
    private Vector3 lastEuler = new Vector3();
    private Vector3 lastVelocity = new Vector3();
    private Vector3 lastAngularVelocity = new Vector3();

    /// <summary>
    /// Optional for position and rotation modes, but Rigidbody3D mode dereferences it without a
    /// null check, so that mode needs a Rigidbody on the same GameObject.
    /// </summary>
    private Rigidbody rigidBody;

    private float fixedDeltaTime;

    /// <summary>
    /// One buffer reused for every packet; each send calls Reset first so earlier contents are not
    /// resent.
    /// </summary>
    private NetworkWriter writer;


    /// <summary>
    /// Unity calls OnEnable before Start, so _transform and the writer exist by the time Start and
    /// Update use them.
    /// </summary>
    protected virtual void OnEnable ()
        {

            if (!NetworkGameHandler.IsNetworkGame ())
            {
                return;
            }
            _transform = transform;

            lastPos = _transform.localPosition;
            lastEuler = _transform.localEulerAngles;

            // With the default rate of 20 this gives 0.05 seconds between sends.
            sendInterval = 1.0f / dataTransferRate;

            writer = new NetworkWriter(32);
        }

        // Use this for initialization
        public override void Start ()
        {
            if (!NetworkGameHandler.IsNetworkGame ())
            {
                return;
            }

            base.Start ();

            rigidBody = GetComponent<Rigidbody> ();

            fixedDeltaTime = Time.fixedDeltaTime;

            // Seeding the targets with the current state keeps a receiver from easing toward the
            // origin or a zero rotation before its first packet arrives.
            targetSyncPosition = _transform.localPosition;
            targetSyncRotation = _transform.localEulerAngles;
            targetSyncQuaternion = _transform.localRotation;
            if (rigidBody != null)
            {
                targetSyncAngularVelocity = rigidBody.angularVelocity;
                targetSyncVelocity = rigidBody.velocity;
            }
        }

        /// <summary>
        /// Reads in the order the owner writes: position, then Euler angles, then velocity and
        /// angular velocity for Rigidbody3D; a different order or mode would load the wrong
        /// vectors.
        /// </summary>
        public void ReceiveData (NetworkReader reader)
        {
            // Restarting at 0 makes each new target begin blending from the object's current pose
            // instead of jumping there.
            interpolationFraction = 0f;
            switch (syncType)
            {
                case SyncType.None:
                    break;
                case SyncType.LocalPosition:

                    ReadPosition (reader);
                    break;
                case SyncType.LocalEuler:

                    ReadRotation (reader);
                    break;
                case SyncType.PositionAndEuler:
                    ReadPosition (reader);
                    ReadRotation (reader);
                    break;
                // ReadVelocity must follow ReadPosition and ReadRotation, because with
                // interpolation off it applies targetSyncPosition and targetSyncRotation just read
                // from the same packet.
                case SyncType.Rigidbody3D:
                    ReadPosition (reader);
                    ReadRotation (reader);
                    ReadVelocity (reader);
                    break;
                default:
                    break;
            }

            // Uses the previous lastSyncTime, so it has to be computed before lastSyncTime is
            // overwritten.
            syncDelay = Time.time - lastSyncTime;
            lastSyncTime = Time.time;
            syncTime = 0f;
        }

        /// <summary>
        /// Default transport broadcasts to all players; every call in this class passes false, so
        /// packets go out unreliable unless a subclass overrides this.
        /// </summary>
        protected virtual void DataReadyToSend (bool isReliable, byte[] data)
        {
            NetworkGameHandler.SendMessageToAll (isReliable, data);
        }

        // Update is called once per frame
        protected virtual void Update ()
        {
            if (!NetworkGameHandler.IsNetworkGame ())
            {
                return;
            }

            // If this is the owner of the object, send data to everyone
            if (IsOwner ())
            {

                // Throttle: with sendInterval 0.05, a frame at 1.03 s after a send at 1.00 s
                // returns early, and one at 1.06 s goes on to check for changes.
                if (Time.time - lastSendTime < sendInterval)
                {
                    return;
                }

                // Stamped even when nothing changed and no packet goes out, so an unchanged object
                // still waits a full interval before the next check.
                lastSendTime = Time.time;

                curPos = _transform.localPosition;
                curEuler = _transform.localEulerAngles;

                if (rigidBody != null)
                {
                    curVelocity = rigidBody.velocity;
                    curAngularVelocity = rigidBody.angularVelocity;
                }

                switch (syncType)
                {
                    case SyncType.None:
                        {
                        }
                        break;
                    case SyncType.LocalPosition:
                        {
                            if (this.PositionChanged ())
                            {
                                writer.Reset ();

                                // Packet layout: header byte, object ID, then the mode's vectors.
                                writer.Write (regularDataHeader);
                                writer.Write (this.ID);

                                this.SyncPosition (writer);

                                this.DataReadyToSend (false, writer.ToArray ());

                            }
                        }
                        break;
                    case SyncType.LocalEuler:
                        {
                            if (this.EulerChanged ())
                            {
                                writer.Reset ();

                                writer.Write (regularDataHeader);
                                writer.Write (ID);

                                this.SyncEulerRotation (writer);

                                this.DataReadyToSend (false, writer.ToArray ());
                            }
                        }
                        break;
                    case SyncType.PositionAndEuler:
                        {
                            // Either change resends both vectors, since the receiver reads a fixed
                            // layout of position followed by rotation.
                            if (EulerChanged () || PositionChanged ())
                            {
                                writer.Reset ();

                                writer.Write (regularDataHeader);
                                writer.Write (this.ID);

                                this.SyncPosition (writer);
                                this.SyncEulerRotation (writer);

                                this.DataReadyToSend (false, writer.ToArray ());
                            }
                        }
                        break;
                    // Rigidbody3D has no case here; its packets are sent from FixedUpdate.
                    default:
                        break;
                }
            } else // Otherwise, accomodate the data received
            {
                // Advances by rate minus 1 per second: at 20 that is 19 per second, so the
                // fraction reaches 1 about 0.053 s after a packet, close to the 0.05 s send
                // interval. This runs for Rigidbody3D too, whose blending in FixedUpdate uses the
                // fraction raised here.
                interpolationFraction += Time.deltaTime * (dataTransferRate - 1);
                interpolationFraction = Mathf.Clamp (interpolationFraction, 0, 1);

                switch (syncType)
                {
                    case SyncType.None:
                        {
                        }
                        break;
                    case SyncType.LocalPosition:
                        {
                            InterpolatePosition ();
                        }
                        break;
                    case SyncType.LocalEuler:
                        {
                            InterpolateRotation ();
                        }
                        break;
                    case SyncType.PositionAndEuler:
                        {
                            InterpolatePosition ();
                            InterpolateRotation ();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        protected virtual void FixedUpdate ()
        {
            if (!NetworkGameHandler.IsNetworkGame ())
            {
                return;
            }

            // If this player owns this object
            if (IsOwner ())
            {
                // Sends on every physics step in which something changed, without the sendInterval
                // throttle used in Update.
                if (syncType == SyncType.Rigidbody3D)
                {
                    curPos = _transform.localPosition;
                    curEuler = _transform.localEulerAngles;
                    curVelocity = rigidBody.velocity;
                    curAngularVelocity = rigidBody.angularVelocity;
                    var isVelocityChanged = this.VelocityChanged ();
                    if (EulerChanged () || PositionChanged () || isVelocityChanged)
                    {
                        writer.Reset ();

                        writer.Write (regularDataHeader);
                        writer.Write (this.ID);

                        this.SyncPosition (writer);
                        this.SyncEulerRotation (writer);
                        this.SyncVelocity (writer);
                        this.DataReadyToSend (false, writer.ToArray ());
                    }
                }
            } else // Otherwise, accomodate the received data accordingly
            {
                switch (syncType)
                {
                    case SyncType.None:
                        break;
                    case SyncType.LocalPosition:
                        break;
                    case SyncType.LocalEuler:
                        break;
                    case SyncType.PositionAndEuler:
                        break;
                    case SyncType.Rigidbody3D:
                        // Rigidbody blending runs here so changes to the body line up with physics
                        // steps.
                        InterpolateRigidBody3D ();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Exact float comparison: any difference, however small, counts as a change and triggers a
        /// send.
        /// </summary>
        private bool PositionChanged ()
        {
            if (lastPos.x != curPos.x || lastPos.y != curPos.y || lastPos.z != curPos.z)
            {
                return true;
            }
            return false;
        }

        private bool EulerChanged ()
        {
            if (lastEuler.x != curEuler.x || lastEuler.y != curEuler.y || lastEuler.z != curEuler.z)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Covers both linear and angular velocity, matching the two vectors SyncVelocity writes.
        /// </summary>
        private bool VelocityChanged ()
        {
            if (lastVelocity.x != curVelocity.x || lastVelocity.y != curVelocity.y || lastVelocity.z != curVelocity.z
                || lastAngularVelocity.x != curAngularVelocity.x || lastAngularVelocity.y != curAngularVelocity.y || lastAngularVelocity.z != curAngularVelocity.z)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each Sync method writes its value and records it as last sent, so the next change check
        /// compares against it.
        /// </summary>
        private void SyncPosition (NetworkWriter writer)
        {
            reliable = false;
            writer.Write (curPos);
            lastPos = curPos;
        }

        private void SyncEulerRotation (NetworkWriter writer)
        {
            reliable = false;
            writer.Write (_transform.localEulerAngles);
            lastEuler = _transform.localEulerAngles;
        }

        private void SyncVelocity (NetworkWriter writer)
        {
            reliable = false;
            writer.Write (rigidBody.velocity);
            lastVelocity = rigidBody.velocity;

            writer.Write (rigidBody.angularVelocity);
            lastAngularVelocity = rigidBody.angularVelocity;
        }

        private void ReadPosition (NetworkReader reader)
        {
            // The previous target is kept before overwriting, for the squared distance between
            // consecutive targets computed next.
            lastSyncPosition = targetSyncPosition;
            targetSyncPosition = reader.ReadVector3 ();

            positionSyncDifference = (targetSyncPosition - lastSyncPosition).sqrMagnitude;

            targetPositionDirection = (targetSyncPosition - transform.position).normalized;

            // With interpolation off the object snaps straight to the received position.
            if (!this.interpolateMovement)
            {
                _transform.localPosition = targetSyncPosition;
            }
        }

        private void ReadRotation (NetworkReader reader)
        {
            targetSyncRotation = reader.ReadVector3 ();
            targetSyncQuaternion = Quaternion.Euler (targetSyncRotation);

            if (!this.interpolateRotation)
            {
                _transform.localEulerAngles = targetSyncRotation;
            }
        }

        private void ReadVelocity (NetworkReader reader)
        {
            targetSyncVelocity = reader.ReadVector3 ();
            targetSyncAngularVelocity = reader.ReadVector3 ();

            if (!interpolateMovement)
            {
                rigidBody.position = targetSyncPosition;
                rigidBody.velocity = targetSyncVelocity;
            }

            // Rebuilt from targetSyncRotation, which ReadRotation has already set from this
            // packet.
            targetSyncQuaternion = Quaternion.Euler (targetSyncRotation);

            if (!interpolateRotation)
            {
                rigidBody.rotation = targetSyncQuaternion;
                rigidBody.angularVelocity = targetSyncAngularVelocity;
            }
        }

        private void InterpolatePosition ()
        {
            lastPos = targetSyncPosition;
            // Lerping from the current position with a rising fraction closes the gap faster as
            // the fraction grows, and at 1 the position equals the target.
            _transform.localPosition = Vector3.Lerp (_transform.localPosition, targetSyncPosition, interpolationFraction);
        }

        private void InterpolateRotation ()
        {
            _transform.localRotation = Quaternion.Lerp (_transform.localRotation, targetSyncQuaternion, interpolationFraction);
        }

        /// <summary>
        /// All four properties blend with the same fraction; rotation goes through Slerp and
        /// MoveRotation while position is assigned directly.
        /// </summary>
        private void InterpolateRigidBody3D ()
        {
            rigidBody.angularVelocity = Vector3.Lerp (rigidBody.angularVelocity, targetSyncAngularVelocity, interpolationFraction);
            rigidBody.velocity = Vector3.Lerp (rigidBody.velocity, targetSyncVelocity, interpolationFraction);
            rigidBody.position = Vector3.Lerp (rigidBody.position, targetSyncPosition, interpolationFraction);
            rigidBody.MoveRotation (Quaternion.Slerp (rigidBody.rotation, targetSyncQuaternion, interpolationFraction));
        }

    }
}
