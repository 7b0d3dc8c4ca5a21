using UnityEngine;

/// <summary>
/// The one player of the level: the other scripts reach its sprite, health and animator through
/// Instance.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player Instance;

    public SpriteRenderer gfx;
    public Health healthScript;
    public Animator animator;

    private void Awake()
    {
        Instance = this;

        gfx = GetComponent<SpriteRenderer>();
        healthScript = GetComponent<Health>();
        animator = GetComponent<Animator>();
    }
}
