/*
 * A spike tile that no monster can activate. A pushed Boulder calls Flatten, which swaps the
 * sprite and turns the collider into a trigger so it stops blocking.
 */
using UnityEngine;

public class Spikes : MonoBehaviour, IInteractable {

    [SerializeField] private Sprite flattenedSpikes;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private Collider2D collider2D;
    [SerializeField] private string successText = "";
    [SerializeField] private string failureText = "";

    private bool flattened;

    bool IInteractable.CheckIfActivatable() {
        return false;
    }

    string IInteractable.GetTextboxText(bool success) {
        // Once the spikes are flattened, the tile gives an empty message whatever the outcome.
        if (flattened) {
            return "";
        } else if (success) {
            return successText;
        } else {
            return failureText;
        }
    }

    void IInteractable.Activate() {

    }

    public void Flatten() {
        spriteRenderer.sprite = flattenedSpikes;
        flattened = true;
        collider2D.isTrigger = true;
    }
}
