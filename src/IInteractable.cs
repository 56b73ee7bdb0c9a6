/// <summary>
/// Something on the map that reacts to a tap; MapManager calls it on the component of the collider
/// it hits.
/// </summary>
public interface IInteractable
{
    void Interact();
}
