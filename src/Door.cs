/*
 * Opens a door when the selected monster has the "Door" ability by playing its sound and
 * deactivating the door object. On failure it gives a hint when any party monster could open it.
 */
using UnityEngine;

public class Door : MonoBehaviour, IInteractable {

    [SerializeField] private AudioSource doorSfx;
    [SerializeField] private string successText = "";
    [SerializeField] private string failureText = "";

    bool IInteractable.CheckIfActivatable() {
        if (Player.instance.selectedMonster == null) return false;

        if (Player.instance.selectedMonster.ability == "Door") {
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

                if (monster.ability == "Door") {
                    return "Looks like a monster in your party can open this!";
                }
            }

            return failureText;
        }
    }

    void IInteractable.Activate() {
        // Falls back to a scene object named "DoorSfx" when no sound is assigned; the sound starts
        // before deactivation hides the door.
        if (doorSfx == null) doorSfx = GameObject.Find("DoorSfx").GetComponent<AudioSource>();
        doorSfx.Play();
        this.gameObject.SetActive(false);
    }
}
