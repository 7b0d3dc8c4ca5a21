/*
 * Enemy health that only takes hits from behind: the player must face the same way as the enemy
 * and stand on the side the enemy faces away from; otherwise the hit is dropped before base Damage
 * runs.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyHealth : Health
{
    private SpriteRenderer _spriteRenderer;
    
    protected override void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        base.Awake();
    }

    public override void Damage(float damage)
    {
        if (Player.Instance.gfx.flipX != _spriteRenderer.flipX) return;

        if (_spriteRenderer.flipX && Player.Instance.transform.position.x - transform.position.x < 0)
        {
            return;
        }
        else if (!_spriteRenderer.flipX && Player.Instance.transform.position.x - transform.position.x > 0)
        {
            return;
        }

        base.Damage(damage);
    }
}
