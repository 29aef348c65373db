/*
 * Melts an ice tile when the selected monster has "Melt". The tile is swapped for the water prefab
 * at the same position and parent, so Water can later freeze that cell again.
 */
using UnityEngine;

public class Ice : MonoBehaviour, IInteractable {

    [SerializeField] private GameObject water;
    [SerializeField] private AudioSource meltSfx;
    [SerializeField] private string successText = "";
    [SerializeField] private string failureText = "";

    bool IInteractable.CheckIfActivatable() {
        if (Player.instance.selectedMonster == null) return false;

        if (Player.instance.selectedMonster.ability == "Melt") {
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

                if (monster.ability == "Melt") {
                    return "Looks like a monster in your party can melt this!";
                }
            }

            return failureText;
        }
    }

    void IInteractable.Activate() {
        if (meltSfx == null) meltSfx = GameObject.Find("Melt").GetComponent<AudioSource>();
        meltSfx.Play();
        // The water copy shares the ice's parent so it stays in the same level hierarchy, and the
        // ice is then deactivated rather than destroyed.
        GameObject.Instantiate(water, this.transform.position, Quaternion.identity).transform.SetParent(this.transform.parent);
        this.gameObject.SetActive(false);
    }
}
