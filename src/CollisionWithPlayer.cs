using UnityEngine;

public class CollisionWithPlayer : MonoBehaviour
{
    public delegate void EventHandler();

    public event EventHandler CollideWithPlayer;

    void OnTriggerEnter(Collider collider)
    {
        // Raising an event nobody listens to throws, so it is raised only when someone listens.
        if (collider.gameObject.layer == 9 && CollideWithPlayer != null)
        {
            CollideWithPlayer();
        }
    }
}
