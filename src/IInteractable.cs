/// <summary>
/// An object in the level that the player uses by facing it and pressing the interact key.
/// </summary>
public interface IInteractable {

    bool CheckIfActivatable();

    string GetTextboxText(bool success);

    void Activate();
}
