/*
 * Boss that alternates between chasing the player along x and running a sequence of attack
 * animations. Update does nothing while stunned and stands idle until _curChillingTime reaches
 * _chillingTime, then runs Move or Attack depending on _paloState. Attack plays the next name from
 * _attacksAnimations and sets _attacking. EndAttack turns the collider back on and, after
 * _attackCooldown seconds, clears _attacking so the next attack can start. After the last
 * animation the boss goes back to moving and rests for _chillingTime first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Palo : MonoBehaviour
{
    Animator _animator;
    SpriteRenderer _spriteRenderer;
    Collider2D _collider;

    private PaloState _paloState;

    private Transform _player;

    [Header("Attack")]
    [SerializeField]
    private float _minAttackDistance = 5;
    [SerializeField]
    private List<string> _attacksAnimations = new List<string>();

    [Header("Moving")]
    [SerializeField]
    private float _moveSpeed;

    [SerializeField]
    private float _chillingTime =  5;

    [SerializeField]
    private float _attackCooldown = 5;

    private int _curAttackAnimationIndex = 0;

    private float _curChillingTime;

    private bool _attacking;

    private float _lastMovementDirection;

    private bool _stun;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _collider = GetComponent<Collider2D>();
    }

    private void Start()
    {
        _player = Player.Instance.transform;

        // Starting at _chillingTime skips the rest before the boss's first action.
        _curChillingTime = _chillingTime;
    }

    private void Update()
    {
        if (_stun) return;

        _curChillingTime += Time.deltaTime;

        if (_curChillingTime < _chillingTime)
        {
            _animator.SetFloat("x", 0f);
            return;
        }

        switch (_paloState)
        {
            case PaloState.Moving:
                Move();
                break;
            case PaloState.Attacking:
                Attack();
                break;
        }
    }

    private void Move()
    {
        _animator.SetFloat("x", 1);

        transform.position = Vector3.MoveTowards(transform.position, new Vector3(_player.transform.position.x, transform.position.y), _moveSpeed * Time.deltaTime);

        _spriteRenderer.flipX = (_player.position.x - transform.position.x < 0 ? true : false);

        if (GetDistanceFromPlayer() < _minAttackDistance)
            _paloState = PaloState.Attacking;
    }

    private void Attack()
    {
        _animator.SetFloat("x", 0f);

        // Holds here until CanAttack clears _attacking, so the next animation waits for the
        // cooldown.
        if (_attacking) return;

        if (GetDistanceFromPlayer() > _minAttackDistance)
        {
            _paloState = PaloState.Moving;
            return;
        }

        // The collider stays off from the start of the attack until EndAttack.
        _collider.enabled = false;

        _attacking = true;

        _spriteRenderer.flipX = (_player.position.x - transform.position.x < 0 ? true : false);

        _animator.Play(_attacksAnimations[_curAttackAnimationIndex]);
        _animator.SetBool("attacking", true);
        _curAttackAnimationIndex++;

        // With three animations, indices 0, 1 and 2 play in turn; after the third the index resets
        // to 0, and the boss rests and then chases again.
        if (_curAttackAnimationIndex >= _attacksAnimations.Count)
        {
            _paloState = PaloState.Moving;
            _curChillingTime = 0;
            _curAttackAnimationIndex = 0;
        }
    }

    private float GetDistanceFromPlayer()
    {
        // Horizontal gap only; height differences are ignored.
        return Mathf.Abs(transform.position.x - _player.position.x);
    }

    private void EndAttack()
    {
        _collider.enabled = true;

        _animator.SetBool("attacking", false);
        Invoke(nameof(CanAttack), _attackCooldown);

        print(_attacking);
    }

    private void CanAttack()
    {
        _attacking = false;
    }

    private void OnStun()
    {
        _stun = true;
    }

    private void OnUnstun()
    {
        _stun = false;
    }
}
