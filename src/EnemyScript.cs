/*
 * Patrols an enemy between waypoints and, every fifth frame, casts a ray in its facing direction
 * to look for the player. MoveCoro walks to the current target along x only, idles for _chillTime,
 * picks the next waypoint and restarts itself. Spotting the player stops that coroutine, plays the
 * spotted animation and deals 10 damage once. Facing is the sprite's flipX, which MoveCoro sets
 * and the vision ray reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyScript : MonoBehaviour
{
    [SerializeField]
    private List<Transform> wayPoints = new List<Transform>();
    [SerializeField]
    private LayerMask _seeLayerMask;
    [SerializeField]
    private float _visionDistance = 6;
    [SerializeField]
    private float _chillTime = 2;
    private Animator _animator;
    private SpriteRenderer _spriteRenderer;
    private Collider2D _collider;
    [SerializeField]
    private float speed;

    private Transform target;

    bool _spottedAPlayer = false;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _collider = GetComponent<Collider2D>();
        // wayPoints needs at least one entry, or this throws.
        target = wayPoints[0];
        
        StartCoroutine(MoveCoro());
    }

    private void Update()
    {
        if (_spottedAPlayer) return;
        if(Time.frameCount % 5 == 0)
            LookingForPlayer();
    }

    private IEnumerator MoveCoro()
    {
        _animator.SetFloat("x", 1);

        _spriteRenderer.flipX = target.position.x - transform.position.x < 0 ? true : false;

        // Only x is compared, so a waypoint's height never matters and the enemy keeps its own y.
        while (Mathf.Abs(transform.position.x - target.position.x) > 0.01f)
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y), speed * Time.deltaTime);

            // Waiting zero seconds resumes on a later frame, giving one movement step per frame.
            yield return new WaitForSeconds(0f);
        }

        _animator.SetFloat("x", 0);

        yield return new WaitForSeconds(_chillTime);

        target = GetNewWaypoint();

        StartCoroutine(MoveCoro());
    }

    private Transform GetNewWaypoint()
    {
        // Takes the next waypoint in list order and wraps after the last; with three waypoints,
        // index 2 goes back to index 0.
        if(wayPoints.IndexOf(target) + 1 < wayPoints.Count)
        {
            return wayPoints[wayPoints.IndexOf(target) + 1];
        }

        return wayPoints[0];
    }

    private void LookingForPlayer()
    {
        RaycastHit2D raycast = Physics2D.Raycast(transform.position, new Vector2(_spriteRenderer.flipX ? -1f : 1f, 0), _visionDistance, _seeLayerMask);

        if (raycast && raycast.transform.GetComponent<Player>())
        {
            Debug.Log("Player");
            // Stops patrolling for good, since _spottedAPlayer also halts further checks.
            StopAllCoroutines();
            _animator.Play("Spoted");
            _spottedAPlayer = true;

            SpottedAPlayer();
        }
    }

    private void SpottedAPlayer()
    {
        Player.Instance.healthScript.Damage(10);
    }

    private void Disable()
    {
        _collider.enabled = false;

        Destroy(this);
    }
}
