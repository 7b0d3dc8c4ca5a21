/*
 * Shows one cutscene line at a time: SetText copies the chosen entry's text and sprite into the UI
 * and rebinds the button so that a click runs that entry's events. Those events can call SetText
 * with another index to move on. Awake shows the configured starting entry.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class CutsceneButton
{
    public string text;
    public UnityEvent events;
    public Sprite hovoriaciSprite;
}

public class CutSceneScript : MonoBehaviour
{
    [SerializeField]
    private List<CutsceneButton> _allTexts = new List<CutsceneButton>();
    [SerializeField]
    private TMP_Text _cutsceneText;
    [SerializeField]
    private Image _hovoriaciImage;
    [SerializeField]
    private Button _cutsceneButton;
    [SerializeField]
    private int _awakeCutsceneIndex;

    private void Awake()
    {
        SetText(_awakeCutsceneIndex);
    }

    public void SetText(int textIndex)
    {
        // textIndex must be within _allTexts, or this throws before the UI changes.
        _cutsceneText.text = _allTexts[textIndex].text;
        _hovoriaciImage.sprite = _allTexts[textIndex].hovoriaciSprite;
        // Only the shown line's events run on a click.
        _cutsceneButton.onClick.RemoveAllListeners();
        _cutsceneButton.onClick.AddListener(() => _allTexts[textIndex].events.Invoke());
    }
}
