/// <summary>
/// Networked ship contract: master flag, network ID and network setup calls.
/// </summary>
public interface INetworkShipController
{
	bool IsMaster {get; set;}
	string GetNetworkID {get; set;}

	void SetAsMaster();
	void TryToInitNetworkGameObject();
}
