/*
 * Any collision with this object deals 10 damage to the player, whatever touched it.
 */
using UnityEngine;

public class FinalDoorScript : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        Player.Instance.healthScript.Damage(10);
    }
}
