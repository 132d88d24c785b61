using UnityEngine;

public interface IDraggable
{
    void OnSelected(Vector2 position);
    void OnDragged(Vector3 position);
    void OnLetGo(Vector2 position);
    void OnDoubleClick();
    void OnCancelMovement();
}
