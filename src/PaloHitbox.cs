/*
 * Trigger hitbox that deals _damage to the player each time the player's collider enters it; other
 * colliders are ignored.
 */
using UnityEngine;

public class PaloHitbox : MonoBehaviour
{
    [SerializeField]
    private float _damage = 1;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Player player;
        if(player = collision.GetComponent<Player>())
        {
            player.healthScript.Damage(_damage);
        }
    }
}
