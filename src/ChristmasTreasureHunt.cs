/*
 * Hides one Christmas treasure at one of several designer-placed spots and remembers which spots
 * have been claimed. On enable it loads one saved flag per spot and gives each unclaimed spot a
 * trigger sphere. Entering a sphere moves the single shared treasure object there, shows it and
 * starts its fade; leaving stops the fade. Touching the treasure opens the found menu, and
 * ClaimTreasure then marks the current spot, destroys it, hides the treasure and saves.
 */
using WelbeVel;
using WelbeVel.Serialize;
using WelbeVel.UI;
using UnityEngine;

public class ChristmasTreasureHunt : MonoBehaviour {
    public ChristmasTreasureLocation TreasureTrigger;
    private Transform treasureLocation;

	[Header("The index is for saving, don't change the order")]
	public Transform[] TreasureLocations;


	/// <summary>
	/// Radius given to each spot's SphereCollider; like any collider radius it is scaled by the
	/// spot's transform.
	/// </summary>
	private int TriggerRange = 150;
	/// <summary>
	/// Spot last entered; ClaimTreasure writes to this slot, so OnLocationEnter must have set it
	/// first.
	/// </summary>
	private int curTreasureIndex = -1;

	private bool[] saveData;

	private void OnEnable() {
        treasureLocation= TreasureTrigger.transform;

		TreasureTrigger.OnTriggerEntered = OnChristmasTriggerEntered;

		Load();

		int count = TreasureLocations.Length;
		for (int i = 0; i < count; i++) {
			// Claimed spots get no trigger, so they can never reveal the treasure again.
			if (!saveData[i]) {
                SetLocation(TreasureLocations[i], i);
            }
		}
	} // OnEnable

	private void SetLocation(Transform location, int index) {
		SphereCollider col = location.gameObject.AddComponent<SphereCollider>();
		col.isTrigger = true;
		col.gameObject.layer = LayerMask.NameToLayer("EnemyPersuit");
		col.radius = TriggerRange;

		TriggerEvents triggerEvents = col.gameObject.AddComponent<TriggerEvents>();
		triggerEvents.OnTriggerEnterEvent.AddListener(() => OnLocationEnter(location, index));
		triggerEvents.OnTriggerExitEvent.AddListener(() => OnLocationExit(location));
	} // SetLocation

	private void OnLocationEnter(Transform location, int index) {
		curTreasureIndex = index;
		// Copies the local position, so the spot and the treasure must share a parent space to
		// line up.
		treasureLocation.localPosition = location.localPosition;
		treasureLocation.gameObject.SetActive(true);

		TreasureTrigger.FadeStart();
	} // OnLocationEnter

	private void OnLocationExit(Transform location) {
		TreasureTrigger.FadeStop();
	} // OnLocationExit

	private void OnChristmasTriggerEntered() {
		MenuManager.Instance.OpenMenu("ChristmasTreasureFound", false, true);
	} // OnChristmasTriggerEntered

	public void ClaimTreasure() {
		saveData[curTreasureIndex] = true;
		Destroy(TreasureLocations[curTreasureIndex].gameObject);
		treasureLocation.gameObject.SetActive(false);

		MissionMap.MissionMapEvents.ChristmasTreasureFound();
		Save();
	} // ClaimTreasure

	#region Save and Load
	private void Save() {
		string json = SerializeToString.XmlSerializeToString(saveData);
		SecurePlayerPrefs.SetString("ChristmasTreasureData", json);
	} // Save

	private void Load() {
		string json = SecurePlayerPrefs.GetString("ChristmasTreasureData", string.Empty);
		saveData = SerializeToString.XmlDeserializeFromString<bool[]>(json);
		// A null result starts a fresh array with every spot unclaimed.
		if (saveData == null) {
			saveData = new bool[TreasureLocations.Length];
		}
	} // Load
	#endregion
}
