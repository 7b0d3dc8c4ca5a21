using UnityEngine;
using UnityEngine.Events;

public class Health : MonoBehaviour
{
    protected Animator _animator;
    [SerializeField]
    protected float _startHealth;

    /// <summary>
    /// Set from _startHealth in Awake; it can go below zero.
    /// </summary>
    public float _health;

    [SerializeField]
    private UnityEvent _eventsWhenDie;

    protected virtual void Awake()
    {
        _animator = GetComponent<Animator>();

        _health = _startHealth;
    }

    public virtual void Damage(float damage)
    {
        // Once dead, further hits do nothing, so Death and its events run only once.
        if (_health <= 0) return;

        _health -= damage;

        print("health");

        // A hit that brings health to zero or lower triggers Death.
        if (_health <= 0) Death();
        else _animator.Play("Damage");
    }

    protected virtual void Death()
    {
        _animator.Play("Death");

        if (_eventsWhenDie != null)
            _eventsWhenDie.Invoke();
    }
}
