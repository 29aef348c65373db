/*
 * A recruitable monster: interacting adds it to the player's party when there is room. While it is
 * in the scene, it turns to face the other way at random intervals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monster : MonoBehaviour, IInteractable {

    [SerializeField] public string ability;
    [SerializeField] public Sprite uiSprite;
    [SerializeField] private string successText;
    [SerializeField] private string failureText;

    bool IInteractable.CheckIfActivatable() {
        int numMonstersInParty = 0;

        // Null entries count as empty slots, so the check passes while fewer than maxMonsters
        // slots are filled.
        for (int i = 0; i < Player.instance.ownedMonsters.Count; i++) {
            if (Player.instance.ownedMonsters[i] != null) numMonstersInParty++;
        }

        if (numMonstersInParty < Player.instance.maxMonsters) {
            return true;
        } else {
            return false;
        }
    }

    string IInteractable.GetTextboxText(bool success) {
        if (success) {
            return successText;
        } else {
            return failureText;
        }
    }

    void IInteractable.Activate() {
        Player.instance.AddMonsterToParty(this);
    }

    private void Start() {
        StartCoroutine(AnimateCharacter());
    }

    private void Update() {

    }

    IEnumerator AnimateCharacter() {
        while (true) {
            float timeUntilFlip = Random.Range(0.5f, 3f);

            // Adds 0.02 per physics step, so a 1.0 wait is 50 steps; this matches seconds only
            // with a 0.02 fixed timestep.
            for (float f = 0; f < timeUntilFlip; f += 0.02f) {
                yield return new WaitForFixedUpdate();
            }

            this.transform.Rotate(0, 180, 0);
        }
    }
}
