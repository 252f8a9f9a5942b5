/*
 * Tests quests and achievements as the hub pages present them. Boot resets the save, data managers
 * and the quest cache under a fixed seed, so the offered contracts repeat. Page instantiates a
 * prefab from Resources/Quests and gives it the menu data of a building or settlement. Cards
 * collects its quest cards, including inactive ones. Taps on named child buttons drive each flow:
 * accept, complete, turn in, claim and abandon. Assertions then read QuestManager, the Account's
 * currency, inventory and quest data, and achievement state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.Achievements;
using WelbeVel.Hub;
using WelbeVel.Quests;
using Xunit;

public class QuestsTests
{
    // A new launch on a new save with the boot managers; the offered-quest cache is a list kept from launch.
    private static Account Boot()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account");
        // The generated-offer list outlives a single test, so it is cleared to make each boot
        // generate offers anew under seed 7.
        QuestGenerator.GeneratedQuestData.Clear();
        UnityEngine.Random.InitState(7);
        // Initialise runs after the seed is set, so its random choices repeat.
        QuestManager.Initialise();
        return Singleton<Account>.Instance;
    }

    // A hub page (Quests/<prefab>) showing the menu data of a building or settlement.
    private static T Page<T>(string prefab, MenuBaseData menu) where T : PageBase
    {
        var page = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Quests/" + prefab)).GetComponent<T>();
        // MenuData is set right after Instantiate. The tests then read cards without stepping a
        // frame.
        page.MenuData = menu;
        return page;
    }

    private static ShopData Menu(string path)
    {
        return Resources.Load<ShopData>(path);
    }

    private static QuestObjectiveUI[] Cards(Component page)
    {
        // Inactive cards are included, so callers filter on activeSelf to find the offers actually
        // shown.
        return page.GetComponentsInChildren<QuestObjectiveUI>(true);
    }

    // A tap on a card's button (its path in Quests/QuestCard).
    private static void Tap(QuestObjectiveUI card, string button)
    {
        TestHost.Tap(card.transform.Find(button).gameObject);
    }

    [Fact]
    public void ContractFromTheTavernIsAcceptedDoneAndClaimedForItsReward()
    {
        var account = Boot();
        var board = Page<QuestGiver>("QuestBoard", Menu("Hub/Tavern"));
        var offered = Cards(board).Where(c => c.gameObject.activeSelf).ToArray();
        // Two offers are open at the tavern, and four more slots show as locked.
        Assert.Equal(2, offered.Length);
        Assert.Equal(4, board.GetComponentsInChildren<LockedItem>().Length);

        Quest offer = offered[0].Quest;
        Tap(offered[0], "Accept");
        Assert.True(offered[0].transform.Find("AcceptPanel").gameObject.activeSelf);
        // Accepting takes two taps: Accept opens the confirm panel, and Confirm creates the quest
        // in QuestManager and the saved quest data.
        Tap(offered[0], "AcceptPanel/Confirm");
        Quest quest = QuestManager.Quests.Single();
        Assert.Equal(offer.QuestID, quest.QuestID);
        Assert.Single(account.QuestData.Property);

        // Done in battle (kills of the faction) or by carrying the goods to the settlement.
        if (quest.QuestType == QuestType.Kill)
            QuestManager.HandleProgression(quest.FactionType, quest.Amount);
        else
            account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(quest.ItemType, quest.Amount));
        int gold = account.HardCurrencyProperty.Property;
        int items = account.GetItemCount(quest.RewardInventory, quest.RewardType);
        // The quest is claimed where it belongs: at the tavern for hub quests, otherwise at its
        // settlement's menu data.
        var port = quest.LocationID == LocationID.Hub ? Menu("Hub/Tavern") : Singleton<Database>.Instance.GetSettlement(quest.LocationID);
        var card = Cards(Page<ActiveQuests>("ActiveQuests", port)).Single(c => c.gameObject.activeSelf);
        Assert.Same(quest, card.Quest);
        Assert.True(card.transform.Find("Complete").gameObject.activeSelf);
        Tap(card, "Complete/Claim");

        Assert.Empty(QuestManager.Quests);
        Assert.Empty(account.QuestData.Property);
        // A reward type of None means the reward is paid in hard currency. Any other type adds
        // that item count to RewardInventory.
        if (quest.RewardType == ItemType.None)
            Assert.Equal(gold + (int)quest.Reward, account.HardCurrencyProperty.Property);
        else
            Assert.Equal(items + (int)quest.Reward, account.GetItemCount(quest.RewardInventory, quest.RewardType));
        // Claiming a contract leaves the account at level 1.
        Assert.Equal(1, account.Level);
    }

    [Fact]
    public void FullQuestLogTakesNoMoreContractsAndAbandoningInTheLogFreesASlot()
    {
        var account = Boot();
        // The log is filled to QUESTS_MAX with identical kill quests, so the next offer is
        // refused.
        for (int i = 0; i < QuestManager.QUESTS_MAX; i++)
            QuestManager.CreateQuest(QuestType.Kill, FactionType.British, 3, 100, ItemType.None, 50);
        var offer = Cards(Page<QuestGiver>("QuestBoard", Menu("Hub/Tavern"))).First(c => c.gameObject.activeSelf);
        Assert.True(offer.transform.Find("QuestLogFull").gameObject.activeSelf);
        Tap(offer, "Accept");
        // With the log full, Accept shows QuestLogFull and no confirm panel, and the offer stays
        // on the card.
        Assert.False(offer.transform.Find("AcceptPanel").gameObject.activeSelf);
        Assert.Equal(QuestManager.QUESTS_MAX, QuestManager.Quests.Count);
        Assert.NotNull(offer.Quest);

        var log = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Quests/QuestLog")).GetComponent<QuestLogUI>();
        Engine.Step();
        var row = log.questsUI[0];
        Assert.True(row.gameObject.activeInHierarchy);
        TestHost.Tap(row.transform.Find("Abandon").gameObject);
        Assert.True(row.abandonQuestPanel.activeSelf);
        TestHost.Tap(row.transform.Find("AbandonPanel/Confirm").gameObject);
        Assert.False(row.gameObject.activeSelf);
        // After one abandon three quests remain, in both QuestManager and the saved data, and the
        // full-log notice is hidden again.
        Assert.Equal(3, QuestManager.Quests.Count);
        Assert.Equal(3, account.QuestData.Property.Count);
        Assert.False(offer.transform.Find("QuestLogFull").gameObject.activeSelf);
    }

    [Fact]
    public void GovernorDeliveryIsTakenDeliveredAndClaimedThenTheNextQuestOpens()
    {
        var account = Boot();
        TestHost.Add<WelbeVel.UI.MenuManager>();
        var havanna = Singleton<Database>.Instance.GetSettlement(LocationID.Settlement_Havanna);
        var board = Page<SettlementQuestsUI>("GovernorBoard", havanna);
        var rows = board.GetComponentsInChildren<GovernorQuestItem>();
        Assert.Equal(3, rows.Length);
        Assert.Equal(GovernorQuestItem.GovernorQuestState.Available, rows[0].CurrentState);
        // Only the first governor row is available at first. The second stays InActive until the
        // first is finished.
        Assert.Equal(GovernorQuestItem.GovernorQuestState.InActive, rows[1].CurrentState);

        TestHost.Tap(rows[0].QuestButton.gameObject);
        var quest = QuestManager.GetCurrentSettlementQuestData();
        Assert.IsType<SettlementDeliverQuestData>(quest.QuestData);
        Assert.Equal(GovernorQuestItem.GovernorQuestState.Active, rows[0].CurrentState);
        var log = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Quests/QuestLog")).GetComponent<QuestLogUI>();
        Engine.Step();
        Assert.Equal(quest.QuestID, log.questsUI[0].Quest.QuestID);

        // The lumber is handed in at Nassau, from the quest's card on its active-quests page.
        account.AddInventoryItem(InventoryType.ShipInventory, new InventoryItem(ItemType.Lumber, 10));
        var nassau = Singleton<Database>.Instance.GetSettlement(LocationID.Settlement_Nassau);
        // The delivery is handed in at Nassau, not Havanna where it was taken, by the card's
        // TurnIn button. That removes all 10 lumber.
        Tap(Cards(Page<ActiveQuests>("ActiveQuests", nassau)).Single(c => c.gameObject.activeSelf), "TurnIn");
        Assert.Equal(0, account.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));
        // Deactivating and reactivating the board refreshes the rows, so the first row now shows
        // Claim.
        board.gameObject.SetActive(false);
        board.gameObject.SetActive(true);
        Assert.Equal(GovernorQuestItem.GovernorQuestState.Claim, rows[0].CurrentState);
        int gold = account.HardCurrencyProperty.Property;
        TestHost.Tap(rows[0].QuestButton.gameObject);
        // Ninety frames let the claim's reward be paid before the gold and row states are checked.
        Engine.RunFrames(90);

        Assert.Null(QuestManager.GetCurrentSettlementQuestData());
        Assert.Equal(0, account.GetItemCount(InventoryType.ShipInventory, ItemType.Lumber));
        Assert.Equal(gold + 300, account.HardCurrencyProperty.Property);
        Assert.Equal(GovernorQuestItem.GovernorQuestState.Finished, rows[0].CurrentState);
        // Finishing the first row makes the second available.
        Assert.Equal(GovernorQuestItem.GovernorQuestState.Available, rows[1].CurrentState);
    }

    [Fact]
    public void ContractsRefilledAtASettlementStillRaiseItsStanding()
    {
        Boot();
        var nassau = Singleton<Database>.Instance.GetSettlement(LocationID.Settlement_Nassau);
        var card = Cards(Page<QuestGiver>("QuestBoard", nassau)).First(c => c.gameObject.activeSelf);
        Tap(card, "Accept");
        Tap(card, "AcceptPanel/Confirm");
        // Reopening the board after accepting one contract shows three new offers. Every one of
        // them still pays positive British standing.
        var offers = Cards(Page<QuestGiver>("QuestBoard", nassau)).Where(c => c.gameObject.activeSelf).Select(c => c.Quest).ToArray();
        Assert.Equal(3, offers.Length);
        Assert.All(offers, q => Assert.Contains(q.FactionRewards, r => r.FactionType == FactionType.British && r.value > 0));
    }

    private static Transform Ship(FactionType faction)
    {
        var go = new GameObject(faction + " ship");
        // The ship is kept inactive, so CharacterShip never runs. Only its Faction is read when
        // the kill is reported.
        go.SetActive(false);
        go.AddComponent<CharacterShip>().Faction = faction;
        return go.transform;
    }

    [Fact]
    public void GovernorKillQuestCountsOnlyTheTargetFactionsShipsSunkInBattle()
    {
        var account = Boot();
        TestHost.Add<WelbeVel.UI.MenuManager>();
        var nassau = Singleton<Database>.Instance.GetSettlement(LocationID.Settlement_Nassau);
        var tab = nassau.GetMenuTab<SettlementQuestsTab>();
        // Unlocking quest 0 and saving the tab makes the second governor row a simple kill quest
        // that can be taken.
        tab.UnlockQuest(0);
        tab.Save();
        var board = Page<SettlementQuestsUI>("GovernorBoard", nassau);
        var row = board.GetComponentsInChildren<GovernorQuestItem>()[1];
        TestHost.Tap(row.QuestButton.gameObject);
        var quest = QuestManager.GetCurrentSettlementQuestData();
        Assert.IsType<SettlementSimpleKillQuestData>(quest.QuestData);
        board.gameObject.SetActive(false);

        TestHost.Add<SpawnManager>();
        var battle = new GameObject("GameManager");
        battle.SetActive(false);
        // A GameManager must exist while the kills are reported. It is built inactive so
        // EnemyDestroyedEffect is set before it wakes.
        battle.AddComponent<GameManager>().EnemyDestroyedEffect = new GameObject("Explosion");
        battle.SetActive(true);
        foreach (var faction in new[] { FactionType.Pirate, FactionType.British, FactionType.Pirate, FactionType.Pirate })
            EventManager.EnemyKilled(Ship(faction));
        // Four kills are reported: three Pirate and one British. Only the three Pirate kills count
        // toward the quest.
        Assert.Equal(3u, quest.CurrentAmount);
        UnityEngine.Object.Destroy(battle);

        int gold = account.HardCurrencyProperty.Property;
        board.gameObject.SetActive(true);
        Assert.Equal(GovernorQuestItem.GovernorQuestState.Claim, row.CurrentState);
        TestHost.Tap(row.QuestButton.gameObject);
        Engine.RunFrames(90);
        Assert.Null(QuestManager.GetCurrentSettlementQuestData());
        // Claiming the finished kill quest pays 400 gold and clears the current settlement quest.
        Assert.Equal(gold + 400, account.HardCurrencyProperty.Property);
    }

    [Fact]
    public void MainQuestOffersAtItsLevelIsAcceptedAndLeadsToItsBattle()
    {
        var account = Boot();
        TestHost.Add<WelbeVel.UI.MenuManager>();
        var hud = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Quests/MainQuestHud")).transform;
        var button = hud.Find("MainQuestButton/Button").gameObject;
        Assert.False(button.activeSelf);
        Assert.Equal(QuestType.ReachLevel, QuestManager.MainQuest.QuestType);

        // One hundred experience meets the ReachLevel main quest. The HUD is toggled so it
        // re-reads that state and shows the button.
        account.GainExperience(100);
        hud.gameObject.SetActive(false);
        hud.gameObject.SetActive(true);
        Assert.True(button.activeSelf);
        TestHost.Tap(button);
        var accept = hud.GetComponentInChildren<MainQuestAcceptUI>();
        Assert.Equal(Singleton<Database>.Instance.MainQuestline.GetQuestTitle(MainQuestID.MainQuest1), accept.Title.text);
        Assert.Equal(RewardManager.GetMainQuestReward(1).ToString(), accept.Reward.text);

        TestHost.Tap(hud.Find("MainQuestAccept/Window/Accept").gameObject);
        Assert.False(button.activeSelf);
        // The back key is pressed after accepting. ToggleHeader returning true shows the window
        // had stayed closed; the second toggle returns it to that state.
        Singleton<EscapeHandler>.Instance.Escape(); // back key after accepting
        Assert.True(accept.windowTween.ToggleHeader()); // the window stayed closed, so the next toggle opens it
        accept.windowTween.ToggleHeader();
        Assert.Equal(QuestType.ReachLocation, QuestManager.MainQuest.QuestType);
        Assert.Equal(LocationID.Settlement_Havanna, QuestManager.MainQuest.LocationID);
        Assert.Equal(StoryQuestID.StoryQuest1, QuestManager.StoryQuest.StoryQuestID);

        var start = hud.GetComponentInChildren<StartMainQuestUI>(true);
        int battles = 0;
        start.OnEngageCombat += () => battles++;
        // Only pressing Battle counts as engaging. Escaping from the story mission panel raises no
        // OnEngageCombat.
        start.ShowStoryMission();
        TestHost.Tap(hud.Find("StartMainQuest/Panel/Escape").gameObject);
        start.ShowMainMission();
        TestHost.Tap(hud.Find("StartMainQuest/Panel/Battle").gameObject);
        Assert.Equal(1, battles);
        Assert.True(PlayerData.CurrentEnemy.MainQuestEnemy);
        Assert.Equal(1, SecurePlayerPrefs.GetInt("AcceptedMainQuest"));
    }

    private static void Enter(string scene)
    {
        // An empty scene body is registered first, so loading it additively just marks the scene
        // as open.
        SceneManager.RegisterScene(scene, () => { });
        SceneManager.LoadScene(scene, LoadSceneMode.Additive);
        Engine.Step();
    }

    [Fact]
    public void ShipsSunkInBattleFillTheAchievementWhichPaysOnceAndMovesToItsNextStar()
    {
        var account = Boot();
        TestHost.Boot("AchievementManager");
        Enter("Essentials");
        // Kills reported while Essentials is open count toward the destroy_ships achievement. Six
        // kills pass its first target of five, shown as 6/5.
        for (int i = 0; i < 6; i++)
            EventManager.EnemyKilled(new GameObject("Foe").transform);
        Enter("Hub");

        var board = Page<AchievementUI>("AchievementBoard", Menu("Hub/Achievements"));
        var row = board.GetComponentsInChildren<AchievementItemUI>()[0];
        Assert.Equal(GovernorQuestItem.GovernorQuestState.Claim, row.CurrentState);
        Assert.Equal("6/5", row.ProgressAmountText.text);
        int gold = account.HardCurrencyProperty.Property;
        TestHost.Tap(row.QuestButton.gameObject);
        // The second tap must not pay again: gold rises by 200 only once, and the row moves to the
        // next star as Active.
        TestHost.Tap(row.QuestButton.gameObject);
        Engine.RunFrames(90);

        Assert.Equal(gold + 200, account.HardCurrencyProperty.Property);
        var kills = AchievementManager.GetAchievementCondition("destroy_ships");
        Assert.Equal(1, kills.CurrentStar);
        Assert.Equal(GovernorQuestItem.GovernorQuestState.Active, row.CurrentState);
        // The new star is also written to the saved achievement JSON.
        Assert.Contains("\"CurrentStar\":1", SecurePlayerPrefs.GetString("AchievementData"));
    }

    [Fact]
    public void DailyAchievementsShowTodaysSetWithItsCountdownAndKeepItOverARestart()
    {
        Boot();
        TestHost.Boot("AchievementManager");
        var board = Page<DailyAchievementsUI>("DailyAchievementBoard", Menu("Hub/Achievements"));
        var rows = board.GetComponentsInChildren<AchievementItemUI>();
        Assert.Equal(3, rows.Length);
        // The countdown must show twelve hours or just under it, so the daily set has only just
        // started.
        Assert.Matches("^(11:59:5[0-9]|12:00:00)$", board.TimeText.text);
        var today = AchievementManager.GetDailyAchievementsCondition().Select(c => c.AchievementId).ToArray();
        Assert.Equal(rows.Select(r => r.TitleText.text), AchievementManager.GetDailyAchievementsCondition().Select(c => c.Title));

        // After a restart, reloading the managers must bring back the same three daily achievement
        // ids.
        TestHost.Restart();
        TestHost.Boot("Database", "Account", "AchievementManager");
        Assert.Equal(today, AchievementManager.GetDailyAchievementsCondition().Select(c => c.AchievementId));
    }

    [Fact]
    public void LogRowFollowsTheQuestItShowsAfterAnEarlierOneIsAbandoned()
    {
        var account = Boot();
        QuestManager.CreateQuest(QuestType.Kill, FactionType.British, 3, 100, ItemType.None, 50);
        QuestManager.CreateQuest(QuestType.Kill, FactionType.Spanish, 3, 100, ItemType.None, 50);
        QuestManager.CreateQuest(QuestType.Kill, FactionType.Dutch, 3, 100, ItemType.None, 50);
        var log = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Quests/QuestLog")).GetComponent<QuestLogUI>();
        Engine.Step();
        TestHost.Tap(log.questsUI[0].transform.Find("Abandon").gameObject);
        TestHost.Tap(log.questsUI[0].transform.Find("AbandonPanel/Confirm").gameObject);
        // The log refills its rows on InventoryUpdated. After the abandon, the Dutch quest is
        // shown in row index 1, as the test expects.
        HubEvents.InventoryUpdated(); // the log refills its rows
        var row = log.questsUI[1]; // the Dutch quest moved up from the third row
        Assert.Equal(FactionType.Dutch, row.Quest.FactionType);
        // Progress on the Dutch quest must update the text of the row that now shows it, giving
        // 1/3.
        QuestManager.HandleProgression(FactionType.Dutch, 1);
        Assert.Equal("1/3", row.transform.Find("Progress/Text").GetComponent<UnityEngine.UI.Text>().text);
    }
}
