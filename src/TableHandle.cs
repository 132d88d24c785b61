/*
 * A drag handle that moves its parent only up and down, keeping the parent's x and its own z. In
 * offline mode it deletes its parent at start.
 */
using UnityEngine;

public class TableHandle : MonoBehaviour,IDraggable
{
    private void Start()
    {
        if(NetworkManager.Offline==true)
        Destroy(this.transform.parent.gameObject);
    }

    public void OnCancelMovement()
    {
    }

    public void OnDoubleClick()
    {
    }

    public void OnDragged(Vector3 position)
    {
        position.x = this.transform.parent.position.x;
        position.z = this.transform.position.z;
        // Height is kept between 0 and 3; e.g. a drag to 4.2 stops at 3.
        position.y=Mathf.Clamp(position.y, 0f, 3f);
        this.transform.parent.position = position;
    }

    public void OnLetGo(Vector2 position)
    {
        
    }

    public void OnSelected(Vector2 position)
    {
        
    }
}
