/*
 * Runs the character selection screen, where players scroll a centering grid of characters. Awake
 * collects the grid's active children, sorted by name. OnEnable loads the saved character index,
 * updates the label and buttons, and tints each character's material by ownership. After the frame
 * ends, it centers the grid on the saved character. Each time the grid re-centers, OnCenter reads
 * the character's index from the child's name. UpdateCharacter saves that index and starts the
 * game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class CharacterShop : BaseState
{
    public string[] names;
    public Material[] char_mats;

    public UILabel nameLabel;
    public GameObject buyButton, selectButton;

    [SerializeField]
    private UICenterOnChild _centerOnChild = null;

    private int currentIndex = 0;

    private List<Transform> _children = new List<Transform>();


    void Awake()
    {
        // Subscribing here makes every scroll-driven re-center update the label and buttons.
        _centerOnChild.onCenter += OnCenter;
        for (int i = 0, size = _centerOnChild.transform.childCount; i < size; i++)
        {
            Transform child = _centerOnChild.transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                _children.Add(child);
            }
        }
        // The sorted list is indexed by characterIndex in CenterOn, so list position must follow
        // child name order.
        _children.Sort((Transform lhs, Transform rhs) => { return lhs.name.CompareTo(rhs.name); });
    }

    public override void InitState() { }
    public override void UpdateState() { }
    public override void ReleaseState() { }

    void OnCenter(GameObject centeredObject)
    {
        // The index is the text before the first '.', so "2.Knight" gives 2; a name without '.'
        // makes Substring throw.
        currentIndex = int.Parse(centeredObject.name.Substring(0, centeredObject.name.IndexOf('.')));
        nameLabel.text = names[currentIndex];
        UpdateButton();
    }

    void OnEnable()
    {
        InitButton();
        UpdateButton();
        StartCoroutine(CenterOn());
    }
    void InitButton()
    {
        currentIndex = RecordManager.instance.characterIndex;
        nameLabel.text = names[currentIndex];
    }
    void UpdateButton()
    {
        // The buy button is hidden in every case; only owned characters get the select button.
        buyButton.SetActive(false);

        if (RecordManager.instance.HaveCharacter(currentIndex)) { selectButton.SetActive(true); }
        else { selectButton.SetActive(false); }
    }
    IEnumerator CenterOn()
    {
        for (int i = 0; i < char_mats.Length; i++)
            UpdateCharacterMaterial(i);
        // Centering waits until the end of the frame, after the materials are tinted.
        yield return new WaitForEndOfFrame();
        _centerOnChild.CenterOn(_children[RecordManager.instance.characterIndex]);
    }
    public void UpdateCharacterMaterial(int index)
    {
        if (RecordManager.instance.HaveCharacter(index)) { char_mats[index].color = Color.white; }
        else { char_mats[index].color = new Color(0.31f, 0.31f, 0.31f); }
    }
    public void UpdateCharacter()
    {
        SoundManager.instance.PlaySFX(SFX.BUTTON);
        // Saves the centered character as the active one before switching to the game state.
        RecordManager.instance.characterIndex = currentIndex;
        AppManager.instance.appState = APPSTATE.GAME;
    }
    public void BackToTitle()
    {
        SoundManager.instance.PlaySFX(SFX.BUTTON);
        AppManager.instance.appState = APPSTATE.TITLE;
    }
}
