/*
 * Byte message identifiers grouped into numeric bands: 25–29, 50, 100–102 and 200–205. Every value
 * is distinct, so a single byte can tag each message.
 */
namespace DaldeRio.Networking
{
	public static class MessageConstants
	{
		public const byte
			SYNCTRANSFORM = 25,
			FIRECOMMAND = 26,
			FIRECOMMANDDEBUG = 27,
			RECEIVEDPAWNPOSITION = 28,
			SCORESUPDATE = 29;

		public const byte RPCCALL = 50;

		public const byte
			SPAWNOBJECT = 100,
			DESTROYOBJECT = 101,
			OBJECTRPC = 102;

		public const byte
			LOADGAMESCENE = 200,
			CONNECTEDTOGAME = 201,
			CALCSERVERDELTA = 202,
			SYNCCLOCK = 203,
			STARTTIMER = 204,
			ENDTIMER = 205;
	}
}
