/*
 * Shows both clans' scores during a clan battle match and ends the mission when the battle ends.
 * When no clan battle is in progress, Awake hides both score texts and sends no score request.
 * Otherwise it asks NetworkGameHandler for the current score, and later updates arrive through
 * score events.
 */
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class ClanBattleMatchManager : MonoBehaviour
{
    [SerializeField]
    private Text clanAScore;

    [SerializeField]
    private Text clanBScore;

    private void Awake()
    {
        if (!PiratesNetworkGameHandler.PiratesInstance.IsClanBattleInProgress)
        {
            clanAScore.enabled = false;
            clanBScore.enabled = false;
            return;
        }

        NetworkGameHandler.Instance.ClanBattleRequestScore();
    }

    private void OnEnable()
    {
        NetworkEvents.OnClanBattleScoreChanged += NetworkEventOnClanScoreChanged;
        NetworkEvents.OnClanBattleEnded += NetworkEvent_OnClanBattleEnded;
    }

    private void OnDisable()
    {
        NetworkEvents.OnClanBattleScoreChanged -= NetworkEventOnClanScoreChanged;
        NetworkEvents.OnClanBattleEnded -= NetworkEvent_OnClanBattleEnded;
    }

    private void NetworkEventOnClanScoreChanged(ClanBattleScoreUpdate clanBattleUpdate)
    {
        // clanAScore shows the invitee clan and clanBScore the inviter clan, each as "name:
        // score".
        clanAScore.text = clanBattleUpdate.inviteeClan.clanName + ": " + clanBattleUpdate.inviteeScore;
        clanBScore.text = clanBattleUpdate.inviterClan.clanName + ": " + clanBattleUpdate.inviterScore;
    }

    private void NetworkEvent_OnClanBattleEnded(bool isWon)
    {
        if (isWon)
        {
            EventManager.MissionComplete();
        }
        else
        {
            EventManager.MissionFail();
        }
    }
}
