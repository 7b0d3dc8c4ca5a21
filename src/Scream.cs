/*
 * Spawns the PaloScream effect beside this sprite and later removes it. StartScream places the
 * effect at the offset, mirrored in x when the sprite is flipped, and flips its scale to match.
 * StopScreaming destroys the last effect spawned.
 */
using UnityEngine;

public class Scream : MonoBehaviour
{
    private SpriteRenderer _spriteRenderer;
    [SerializeField]
    private Vector2 _screamEffectPosMultipplier;
    private GameObject _screamObject;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void StartScream()
    {
        _screamObject = Instantiate(Resources.Load<GameObject>("PaloScream"));
        _screamObject.transform.position = transform.position + (_spriteRenderer.flipX ? new Vector3(-_screamEffectPosMultipplier.x, _screamEffectPosMultipplier.y) : (Vector3)_screamEffectPosMultipplier);
        _screamObject.transform.localScale = new Vector3(_spriteRenderer.flipX ? -_screamObject.transform.localScale.x : _screamObject.transform.localScale.x, _screamObject.transform.localScale.y);
    }

    private void StopScreaming()
    {
        Destroy(_screamObject);
    }
}
