/*
 * A value owned by one player and mirrored on the other players' machines. On the owner's
 * instance, setting Value calls SendBytes whenever IsEqual reports a change. Every other instance
 * subscribes to the static OnMessageReceived event in its constructor and applies messages whose
 * first byte and sender match. Subclasses supply the comparison, encoding and decoding; non-owner
 * instances need Destroy to unsubscribe.
 */
using System;

namespace DaldeRio.Networking
{
    public abstract class SyncVar<T> where T : struct
    {
        public readonly byte MessageID;
        public readonly string PlayerID;
        public readonly bool IsPlayer;

        /// <summary>
        /// Runs only after a remote update has been applied, not when the owner sets Value.
        /// </summary>
        public Action OnValueChanged;

        protected T _value;

        public SyncVar(byte _messageID, string _playerID, bool _isPlayer, Action callback = null) {
            MessageID = _messageID;
            PlayerID = _playerID;
            IsPlayer = _isPlayer;
            OnValueChanged = callback;
            
            // Only mirror copies listen, because the owner is the single source of the value.
            if (!_isPlayer)
                NetworkGameHandler.OnMessageReceived += OnMessageReceived;
        }

        protected NetworkWriter writer;

        public T Value
		{
			get { return _value; }
			set { 
				if (IsPlayer) {
					// The base IsEqual always returns false, so a subclass that does not override
					// it sends on every assignment.
					if (!IsEqual(value)) {
						_value = value;
						SendBytes();
					}
				}
				else
					UnityEngine.Debug.LogError("Only the owner may adjust the value");
			}
		}

        /// <summary>
        /// Without this call the static event keeps a reference to a mirror instance and it keeps
        /// handling messages.
        /// </summary>
        public void Destroy() {
            if (!IsPlayer)
                NetworkGameHandler.OnMessageReceived -= OnMessageReceived;
        }

		protected void OnMessageReceived(string senderID, NetworkReader reader) {
			// The reader is shared by every subscriber, so the message ID byte is only peeked at
			// and is consumed by the matching one alone.
			if (reader.Data[0] == MessageID && senderID == PlayerID) {
				reader.ReadByte();
				ReceiveBytes(reader);

				if (OnValueChanged != null) {
					// Runs after ReceiveBytes has stored the new value, so Value already holds it.
					OnValueChanged();
				}
			}
		}

        protected virtual bool IsEqual(T value) {
            return false;
        }

        protected virtual void ReceiveBytes(NetworkReader bytes) {
        }

        protected virtual void SendBytes() {
        }
    }
}
