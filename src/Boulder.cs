/*
 * Pushes a boulder one cell directly away from the player when the selected monster has
 * "PushBoulder". MoveBoulder checks the target cell before moving. Solid colliders and NonPlacable
 * tiles block the push, and spikes are flattened and rolled onto. Ice makes the coroutine restart
 * in the same direction, so the boulder slides until something stops it, and isMoving rejects
 * pushes while it is still moving.
 */
using System.Collections;
using UnityEngine;

public class Boulder : MonoBehaviour, IInteractable {

    [SerializeField] private float boulderSpeed;
    [SerializeField] private AudioSource boulderSfx;
    [SerializeField] private string successText = "";
    [SerializeField] private string failureText = "";

    private bool isMoving;

    bool IInteractable.CheckIfActivatable() {
        if (Player.instance.selectedMonster == null) return false;

        if (Player.instance.selectedMonster.ability == "PushBoulder") {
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

                if (monster.ability == "PushBoulder") {
                    return "Looks like a monster in your party can push this!";
                }
            }

            return failureText;
        }
    }

    void IInteractable.Activate() {
        // A push that arrives mid-move is dropped instead of starting a second coroutine on the
        // same transform.
        if (isMoving) return;
        if (boulderSfx == null) boulderSfx = GameObject.Find("BoulderSfx").GetComponent<AudioSource>();
        StartCoroutine(MoveBoulder(GetMoveDirection()));
    }

    IEnumerator MoveBoulder(Vector3 moveDirection) {
        bool canMove = true;
        bool onIce = false;
        Vector3 targetPosition = this.transform.position + moveDirection;

        // Only the single collider found at the target point is examined; a solid one blocks
        // unless it is tagged Spikes, which are flattened so the boulder can pass.
        Collider2D hitCollider = Physics2D.OverlapPoint(targetPosition);
        if (hitCollider != null) {
            if (!hitCollider.isTrigger && hitCollider.gameObject.tag != "Spikes") {
                canMove = false;
            } else if (hitCollider.gameObject.tag == "Ice") {
                onIce = true;
            } else if (hitCollider.gameObject.tag == "Spikes") {
                hitCollider.gameObject.GetComponent<Spikes>().Flatten();
            }

            if (hitCollider.gameObject.tag == "NonPlacable" && hitCollider.gameObject.tag != "Ice") {
                canMove = false;
            }
        }

        if (canMove) {
            // Keeps the sound running when an ice slide chains straight into another move.
            if (!boulderSfx.isPlaying) boulderSfx.Play();
            isMoving = true;

            while (this.transform.position != targetPosition) {
                this.transform.position = Vector3.MoveTowards(this.transform.position, targetPosition, boulderSpeed);

                this.transform.Rotate(0, 0.12f, 0);
                yield return new WaitForFixedUpdate();
            }
            isMoving = false;
        }

        // On ice the coroutine starts itself again with the same direction, testing the next cell,
        // so the sound stops only when the slide ends or is blocked.
        if (onIce) {
            StartCoroutine(MoveBoulder(moveDirection));
        } else {
            boulderSfx.Stop();
        }

        yield return null;
    }

    private Vector3 GetMoveDirection() {
        // The negated offset points away from the player: a player at (1,0) from the boulder gives
        // (-1,0), one cell to the left.
        Vector3 moveDirection = (Player.instance.gameObject.transform.position - this.transform.position) * -1;
        moveDirection.x = Mathf.RoundToInt(moveDirection.x);
        moveDirection.y = Mathf.RoundToInt(moveDirection.y);
        moveDirection.z = 0;
        print("Boulder direction: " + moveDirection);
        return moveDirection;
    }
}
