/*
 * Holds the prompt panel and name label that InteractObject fills in and toggles.
 */
using TMPro;
using UnityEngine;

public class InteractUiHandler : MonoBehaviour
{
    public GameObject _interactPanel;
    public TMP_Text interactObjectNameText;
}
