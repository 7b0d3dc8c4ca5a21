/*
 * Player-side interaction. Each frame it picks the nearest InteractObject within that object's own
 * interactDistance, hides every prompt and shows only the chosen one. OnInteract runs the chosen
 * object's Interact and plays its animation on the player, but only on the started phase and while
 * _canInteract is set; CanInteract and CantInteract toggle that flag.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InteractSystem : MonoBehaviour
{
    private Player _player;

    private InteractObject _curInteractObject;

    private bool _canInteract;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _canInteract = true;
    }

    private void Update()
    {
        _curInteractObject = GetCurrentInteractObject();
        // Hiding every prompt before showing the chosen one leaves one prompt visible, or none.
        foreach(var interactObject in FindObjectsOfType<InteractObject>())
        {
            interactObject.Enable(false);
        }
        if (_curInteractObject)
            _curInteractObject.Enable(true);
    }

    private InteractObject GetCurrentInteractObject()
    {
        InteractObject nearestInteractObject = null;

        // Starting value only; an object 999 units or more away is never chosen, even when it is
        // in range.
        float nearestDistance = 999;

        foreach (var interactObject in FindObjectsOfType<InteractObject>())
        {
            if (CanUseGameObject(interactObject))
            {
                float distance = Vector2.Distance(transform.position, interactObject.transform.position);
                // Strict less-than keeps the first object found when two are equally close.
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestInteractObject = interactObject;
                }
            }
        }

        return nearestInteractObject;
    }

    private bool CanUseGameObject(InteractObject interactObject)
    {
        if (Vector2.Distance(transform.position, interactObject.transform.position) <= interactObject.interactDistance)
        {
            return true;
        }

        return false;
    }

    public void OnInteract(InputAction.CallbackContext context)
    {
        if (!_curInteractObject) return;
        if (!_canInteract) return;

        if (context.started)
        {
            _curInteractObject.Interact();
            _player.animator.Play(_curInteractObject.interactAnimationName);
        }
    }

    private void CanInteract()
    {
        _canInteract = true;
    }

    private void CantInteract()
    {
        _canInteract = false;
    }
}
