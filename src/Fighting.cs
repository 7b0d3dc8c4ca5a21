/*
 * Player melee attack. On the input's started phase it plays the attack animation and casts a
 * short ray in the facing direction, damaging the Health on the first object hit. _canAttack gates
 * attacks; CantAttack and CanAttack set it, and EndAttack calls CanAttack after _attackCooldown
 * seconds.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Fighting : MonoBehaviour
{
    private Player _player;

    [SerializeField]
    private float _maxAttackDistance = 2;

    [SerializeField]
    private float _attackDamage = 1;

    private float _attackCooldown;

    private bool _canAttack;
    [SerializeField]
    private LayerMask _attackLayerMask;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _canAttack = true;
    }

    public void OnAttack(InputAction.CallbackContext context)
    {
        if (!_canAttack) return;
        // Only the started phase attacks, so holding or releasing the button does not repeat the
        // hit.
        if (!context.started) return;

        _player.animator.Play("Attack");

        RaycastHit2D raycast = Physics2D.Raycast(transform.position, new Vector2(_player.gfx.flipX ? -1f : 1f, 0), _maxAttackDistance, _attackLayerMask);

        if (raycast && raycast.transform.GetComponent<Health>())
        {
            print(raycast.transform);
            raycast.transform.GetComponent<Health>().Damage(_attackDamage);
        }
    }

    private void EndAttack()
    {
        Invoke(nameof(CanAttack), _attackCooldown);
    }

    private void CanAttack()
    {
        _canAttack = true;
    }

    private void CantAttack()
    {
        _canAttack = false;
    }
}
