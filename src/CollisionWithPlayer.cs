/*
 * Raises CollideWithPlayer whenever a collider on layer 9 enters this object's trigger volume.
 */
using UnityEngine;

public class CollisionWithPlayer : MonoBehaviour
{
    public delegate void EventHandler();

    public event EventHandler CollideWithPlayer;

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == 9)
        {
            CollideWithPlayer();
        }
    }
}
