/*
 * Lets the player jump over a barrier when the selected monster has the "Jump" ability. Activate
 * runs a coroutine that lifts the player 10 units and then carries it to a spot mirrored across
 * the barrier. The player spins on every physics step, and Player.instance.jumping stays true
 * until landing.
 */
using System.Collections;
using UnityEngine;

public class Barrier : MonoBehaviour, IInteractable {

    [SerializeField] private float jumpSpeed;
    [SerializeField] private AudioSource jumpSfx;
    [SerializeField] private string successText = "";
    [SerializeField] private string failureText = "";

    bool IInteractable.CheckIfActivatable() {
        if (Player.instance.selectedMonster == null) return false;

        if (Player.instance.selectedMonster.ability == "Jump") {
            return true;
        } else {
            return false;
        }
    }

    string IInteractable.GetTextboxText(bool success) {
        if (success) {
            return successText;
        } else {
            // If any party monster could jump, a hint replaces the failure text; empty slots are
            // skipped.
            foreach (Monster monster in Player.instance.ownedMonsters) {
                if (monster == null) continue;

                if (monster.ability == "Jump") {
                    return "Looks like a monster in your party can jump over this!";
                }
            }

            return failureText;
        }
    }

    void IInteractable.Activate() {
        // Falls back to a scene object named "Jump" when no sound is set in the inspector.
        if (jumpSfx == null) jumpSfx = GameObject.Find("Jump").GetComponent<AudioSource>();
        StartCoroutine(MovePlayerOverBarrier());
    }

    IEnumerator MovePlayerOverBarrier() {
        Player.instance.jumping = true;
        Vector3 targetPosition = Player.instance.gameObject.transform.position + new Vector3(0, 10, 0);
        Vector3 finalPosition = Player.instance.gameObject.transform.position + GetMoveDirection();
        jumpSfx.Play();

        // MoveTowards lands exactly on the target, so this equality test does end, but only if
        // jumpSpeed is positive.
        while (Player.instance.gameObject.transform.position != targetPosition) {
            Player.instance.gameObject.transform.position = Vector3.MoveTowards(Player.instance.gameObject.transform.position, targetPosition, jumpSpeed);
            Player.instance.gameObject.transform.Rotate(0, 0, 24);

            yield return new WaitForFixedUpdate();
        }

        while (Player.instance.gameObject.transform.position != finalPosition) {
            Player.instance.gameObject.transform.position = Vector3.MoveTowards(Player.instance.gameObject.transform.position, finalPosition, jumpSpeed);
            Player.instance.gameObject.transform.Rotate(0, 0, 24);

            yield return new WaitForFixedUpdate();
        }

        // Clears the angle left over from the 24-degree spins.
        Player.instance.gameObject.transform.rotation = Quaternion.identity;
        Player.instance.jumping = false;
    }

    private Vector3 GetMoveDirection() {
        // Negating and doubling the offset mirrors the player across the barrier: standing at
        // (0,-1) from it gives (0,2), one unit past the far side.
        Vector3 moveDirection = (Player.instance.gameObject.transform.position - this.transform.position) * -2;
        moveDirection.z = 0;
        moveDirection.x = Mathf.RoundToInt(moveDirection.x);
        moveDirection.y = Mathf.RoundToInt(moveDirection.y);
        return moveDirection;
    }
}
