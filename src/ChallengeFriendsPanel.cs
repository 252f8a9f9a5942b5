/*
 * Shows a button for each online friend of the signed-in social user and lets the player pick
 * friends to challenge. A coroutine started in Start asks the social platform for the friend list
 * at a fixed interval while NetworkGameHandler reports the player authorized. The callback adds or
 * removes entries in _friendButtons. Update recounts the selected buttons every frame to show or
 * hide the challenge button, and a click on it sends the selected ids to NetworkGameHandler. Any
 * match invitation received is accepted at once.
 */
using DaldeRio.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class ChallengeFriendsPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _friendButton;

    [SerializeField]
    private Button _challengeButton;

    /// <summary>
    /// Holds one button per online friend id; SyncFriendButtons adds and removes entries, and both
    /// the selection count and the challenge click read it.
    /// </summary>
    private List<FriendButton> _friendButtons = new List<FriendButton>();

    // Seconds.
    [SerializeField]
    private float _friendSyncInterval = 10;

    private void Awake()
    {
        _challengeButton.gameObject.SetActive(false);
        _challengeButton.onClick.AddListener(OnChallengesButtonClicked);

        // Subscribed in Awake and removed in OnDestroy, so invitations are handled for the
        // object's whole lifetime, even while it is disabled.
        NetworkEvents.OnInvitationToMatchReceived += OnInvitationReceived;
    }

    private void OnDestroy()
    {
        NetworkEvents.OnInvitationToMatchReceived -= OnInvitationReceived;
    }

    private void Start()
    {
        // With an interval of zero or less no polling coroutine runs, so no friend buttons are
        // ever created.
        if (_friendSyncInterval > 0)
        {
            StartCoroutine(CheckForFriendChanges());
        } else
        {
            Debug.LogError("ChallengeFriendsPanel: Friends sync interval <= 0 !");
        }
    }

    void Update()
    {
        if (_challengeButton != null)
        {
            SyncChallengeButton();
        }
    }

    // Sync the challenge button.
    private void SyncChallengeButton()
    {
        // Counted fresh each frame rather than tracked, so a change in any button's selection
        // shows on the next Update; for example, two selected friends enable the button only if
        // MIN_PLAYERS_TO_CHALLENGE <= 2 <= MAX_FRIENDS_TO_CHALLENGE.
        int selectedFriendsCount = 0;

        foreach (var b in _friendButtons)
        {
            if (b.IsSeleceted)
            {
                selectedFriendsCount++;
            }
        }

        // Enable the challenge button if the limits are met.
        if (selectedFriendsCount >= NetworkGameHandler.MIN_PLAYERS_TO_CHALLENGE && selectedFriendsCount <= NetworkGameHandler.MAX_FRIENDS_TO_CHALLENGE)
        {
            _challengeButton.gameObject.SetActive(true);
        }
        else
        {
            _challengeButton.gameObject.SetActive(false);
        }
    }

    private void SyncFriendButtons(bool isFriendLoadedSuccessfully)
    {
        var friends = Social.localUser.friends;
        // Horizontal slot for new buttons: it restarts at 0 on every sync and advances only for
        // buttons created in this call, so three new friends get local x 0, 1 and 2.
        int x = 0;

        for (int i = 0; i < friends.Length; i++)
        {
            var friend = friends[i];

            if (friend.state == UserState.Online)
            {
                // If online but not in the list create it.
                if (_friendButtons.Exists(button => button.Id == friend.id) == false)
                {
                    // Set in the UI.
                    var friendBittonObject = Instantiate(_friendButton);
                    FriendButton friendButton = friendBittonObject.GetComponent<FriendButton>();

                    friendButton.transform.parent = transform;
                    friendButton.transform.localPosition = new Vector3(x, 0);

                    friendButton.Init(friend);

                    // Add to list.
                    _friendButtons.Add(friendButton);

                    x++;
                }
            }
            else
            {
                // If the friend is offline and in the list then remove it.
                FriendButton friendButton = _friendButtons.Find(button => button.Id == friend.id);

                if (friendButton != null)
                {
                    Destroy(friendButton.gameObject);
                    _friendButtons.Remove(friendButton);
                }
            }
        }
    }

    private void OnChallengesButtonClicked()
    {
        List<string> selectedFriends = new List<string>();

        foreach (var button in _friendButtons)
        {
            if (button.IsSeleceted)
            {
                selectedFriends.Add(button.Id);
                button.Reset();
            }
        }

        NetworkGameHandler.Instance.IssueAChallengeToGivenPlayers(selectedFriends);
    }

    private void OnInvitationReceived(string name)
    {
        Debug.Log("ChallengePanel: Invitation to match received !");

        // Accept right away.
        NetworkGameHandler.Instance.AcceptInvitation();
    }

    IEnumerator CheckForFriendChanges()
    {
        while (true)
        {
            if (NetworkGameHandler.IsAuthorized() == true)
            {
                // SyncFriendButtons runs as the callback of this request. The first request is
                // made as soon as Start runs, before the first wait.
                Social.localUser.LoadFriends(SyncFriendButtons);
            }

            yield return new WaitForSeconds(_friendSyncInterval);
        }
    }
}
