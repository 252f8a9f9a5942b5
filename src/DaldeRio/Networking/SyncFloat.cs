/*
 * A float SyncVar. When the value changes, the owner sends a message to every player made of the
 * message ID byte followed by the float. Remote copies read that float after the base class has
 * consumed the ID byte.
 */
using System;
using UnityEngine;

namespace DaldeRio.Networking {
    public class SyncFloat : SyncVar<float> {
        public SyncFloat(byte _messageID, string _playerID, bool _isPlayer, Action callback = null) : base(_messageID, _playerID, _isPlayer, callback) {
			
        }
        
        protected override bool IsEqual(float value) {
            // Exact comparison, so any change at all, however small, is sent.
            return _value == value;
        }

        protected override void ReceiveBytes(NetworkReader reader) {
            _value = reader.ReadFloat();
        }

		protected override void SendBytes() {
            // A new writer is built for each send, so no bytes from an earlier message carry over.
            writer = new NetworkWriter(32);
			writer.Write(MessageID);
			writer.Write(_value);

			NetworkGameHandler.SendMessageToAll(true, writer.ToArray());
		}
    }
}
