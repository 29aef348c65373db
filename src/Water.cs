/*
 * Freezes a body of water when the selected monster has "FreezeWater". FreezeOver places ice on
 * this cell and waits about 0.1 s of physics steps. It then starts the same coroutine on each
 * active Water neighbour and deactivates this cell, so the freeze spreads outward one ring per
 * wait. The sound stops when a cell finds no unfrozen neighbour.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Water : MonoBehaviour, IInteractable {

    [SerializeField] private GameObject ice;
    [SerializeField] private AudioSource freezeSfx;
    [SerializeField] private string successText = "";
    [SerializeField] private string failureText = "";

    bool IInteractable.CheckIfActivatable() {
        if (Player.instance.selectedMonster == null) return false;

        if (Player.instance.selectedMonster.ability == "FreezeWater") {
            return true;
        } else {
            return false;
        }
    }

    string IInteractable.GetTextboxText(bool success) {
        if (success) {
            return successText;
        } else {
            foreach (Monster monster in Player.instance.ownedMonsters) {
                if (monster == null) continue;

                if (monster.ability == "FreezeWater") {
                    return "Looks like a monster in your party can freeze this!";
                }
            }

            return failureText;
        }
    }

    void IInteractable.Activate() {
        if (freezeSfx == null) freezeSfx = GameObject.Find("Freeze").GetComponent<AudioSource>();
        StartFreezingOver(this.gameObject);
    }

    /// <summary>
    /// Public so neighbouring Water cells can start the spread on each other; the coroutine runs on
    /// the Water component it is called on.
    /// </summary>
    public void StartFreezingOver(GameObject _waterToFreeze) {
        StartCoroutine(FreezeOver(_waterToFreeze));
    }

    IEnumerator FreezeOver(GameObject _waterToFreeze) {
        List<Collider2D> hitColliders = new List<Collider2D>();
        while (true) {
            // Only the four edge neighbours one unit away are probed, so diagonal water is reached
            // through them.
            hitColliders.Add(Physics2D.OverlapPoint(_waterToFreeze.transform.position + new Vector3(1, 0, 0)));
            hitColliders.Add(Physics2D.OverlapPoint(_waterToFreeze.transform.position + new Vector3(-1, 0, 0)));
            hitColliders.Add(Physics2D.OverlapPoint(_waterToFreeze.transform.position + new Vector3(0, 1, 0)));
            hitColliders.Add(Physics2D.OverlapPoint(_waterToFreeze.transform.position + new Vector3(0, -1, 0)));

            // The ice check keeps repeated passes from stacking duplicate ice on the same cell. All
            // colliders are checked, as the water itself lies on the cell too.
            if (!Physics2D.OverlapPointAll(this.transform.position).Any(c => c.gameObject.tag == "Ice")) {
                if (freezeSfx != null) freezeSfx.Play();
                GameObject.Instantiate(ice, this.transform.position, Quaternion.identity).transform.SetParent(this.transform.parent);
            }

            for (float i = 0; i < 0.10f; i += 0.02f) {
                yield return new WaitForFixedUpdate();
            }

            bool noMoreWater = true;

            foreach (Collider2D collider in hitColliders) {
                // activeInHierarchy skips cells that are already frozen and deactivated, which
                // stops the spread from bouncing back.
                if (collider != null && collider.gameObject.activeInHierarchy && collider.gameObject.tag == "Water") {
                    noMoreWater = false;
                    collider.gameObject.GetComponent<Water>().StartFreezingOver(collider.gameObject);
                }
            }

            if (noMoreWater) {
                // Looks the sound up again, because a cell reached by spreading never ran its own
                // Activate.
                if (freezeSfx == null) freezeSfx = GameObject.Find("Freeze").GetComponent<AudioSource>();
                freezeSfx.Stop();
            }
            
            // Deactivating this object also halts its coroutines, so the loop ends at its next
            // wait.
            _waterToFreeze.SetActive(false);
        }
    }
}
