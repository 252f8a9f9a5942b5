namespace DaldeRio.Networking
{
    /// <summary>
    /// The op-codes of the real-time game server under the names PiratesNetworkGameHandler uses;
    /// each value is the MessageConstants code of the same message.
    /// </summary>
    public static class OperationCode
    {
        public const int
            PlayerTransform = MessageConstants.SYNCTRANSFORM,
            PlayerFire = MessageConstants.FIRECOMMAND,
            PlayerSpawn = MessageConstants.RECEIVEDPAWNPOSITION,
            PlayerScoreUpdate = MessageConstants.SCORESUPDATE;

        public const int
            LoadScene = MessageConstants.LOADGAMESCENE,
            LoadSceneComplete = MessageConstants.CONNECTEDTOGAME,
            TimeServerSync = MessageConstants.CALCSERVERDELTA,
            TimeServerSync2 = MessageConstants.SYNCCLOCK,
            TimeServerSync3 = MessageConstants.STARTTIMER,
            TimeServerSync4 = MessageConstants.ENDTIMER;
    }

    /// <summary>The player actions a ship sends to the game server (SendMessageToServer).</summary>
    public static class MessageRT
    {
        public enum ActionMessage
        {
            Sync = OperationCode.PlayerTransform,
            Fire = OperationCode.PlayerFire
        }
    }

    /// <summary>Messages peers send each other that MessageConstants does not name.</summary>
    public enum NetworkMessageType : byte
    {
        // The next free code of the game-flow group (MessageConstants 200-205).
        GameStart = 206
    }
}
