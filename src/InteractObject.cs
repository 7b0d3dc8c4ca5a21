/*
 * Base for objects the player can use. Awake spawns the InteractUi prefab as a child, writes the
 * object's name into it and hides its panel. Enable shows or hides that panel, and subclasses
 * override Interact.
 */
using TMPro;
using UnityEngine;

    public class InteractObject : MonoBehaviour
    {
        private InteractUiHandler _interactUiHandler;

        public float interactDistance = 3;
        [SerializeField]
        private string _interactObjectName;
        public string interactAnimationName = "Interact";

        protected virtual void Awake()
        {
            _interactUiHandler = CreateInteractUI().GetComponent<InteractUiHandler>();

            _interactUiHandler.interactObjectNameText.text = _interactObjectName;

            Enable(false);
        }

        public virtual void Interact()
        {
            
        }

        public virtual void Enable(bool enable)
        {
            _interactUiHandler._interactPanel.SetActive(enable);
        }

        protected virtual Transform CreateInteractUI()
        {
            Transform interactUi;
            // Needs an InteractUi prefab in a Resources folder with an InteractUiHandler on its
            // root.
            interactUi = Instantiate(Resources.Load<GameObject>("InteractUi")).transform;
            interactUi.SetParent(transform);
            interactUi.localPosition = Vector3.zero;
            return interactUi;
        }
    }
