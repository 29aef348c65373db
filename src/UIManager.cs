using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIManager : MonoBehaviour
{
    [SerializeField] private List<Image> originalSlotImages;
    /// <summary>
    /// These are the slots unlocked so far, taken in order from originalSlotImages.
    /// </summary>
    private List<Image> slotImages = new List<Image>();

    [SerializeField] private TextMeshProUGUI textboxText;
    [SerializeField] public GameObject textBox;

    [SerializeField] private Sprite normalBorder;
    [SerializeField] private Sprite selectedBorder;
    private Image selectedSlot;

    [SerializeField] private GameObject eIndicator;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(FlickerE());
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Slots are matched to monsters by uiSprite. Removing a monster hides every active slot that
    /// shows its sprite.
    /// </summary>
    public void UpdatePartyUI(Monster _monster, bool _joined, int index)
    {
        if (_joined)
        {
            if (_monster != null)
            {
                Image currentImg = slotImages[index];
                currentImg.gameObject.SetActive(true);
                currentImg.sprite = _monster.uiSprite;
            }
        }
        else
        {
            foreach (Image img in slotImages)
            {
                if (_monster != null)
                {
                    if (img.sprite == _monster.uiSprite)
                    {
                        img.gameObject.SetActive(false);
                    }
                }

            }
        }
        
    }

    public void AddPartySlotUI()
    {
        int _numActiveSlots = slotImages.Count;
        // originalSlotImages needs more entries than there are unlocked slots. Each image's parent
        // is the Slot object that holds the border.
        slotImages.Add(originalSlotImages[_numActiveSlots]);
        slotImages[_numActiveSlots].transform.parent.gameObject.SetActive(true);
    }

    //Given the slot number 1 - 6, check which is the monster for that slot. 
    public Monster GetMonsterAtUISlot(int _slotNum)
    {
        // _slotNum is 1-based and must not exceed the number of unlocked slots.
        if (slotImages[_slotNum - 1].gameObject.activeSelf == false)
        {
            return null;
        }
        Monster monster = null;
        Sprite sprite = slotImages[_slotNum - 1].sprite;
        foreach (Monster ownedMon in Player.instance.ownedMonsters)
        {
            if (ownedMon != null)
            {
                if (ownedMon.uiSprite == sprite)
                {
                    monster = ownedMon;
                }
            }
        }
        return monster;
    }

    //Given a monster and if we're selecting or deselecting, update the UI.
    public void SelectMonsterInPartyUI(Monster _monster, bool select)
    {
        if (_monster == null)
        {
            return;
        }
        Sprite sprite = _monster.uiSprite;

        Image newSelectedSlot = null;

        //Find which Image is assigned to associated monster.
        foreach (Image img in slotImages)
        {
            if (img.sprite == sprite)
            {
                //Sets the selected slot to Image's parent, which is the 'Slot' prefab that contains the border for the slot.
                newSelectedSlot = img.transform.parent.gameObject.GetComponent<Image>();
            }
        }

        //If the monster is currently already selected, deselect it and remove it as the selectedSlot object. Return.
        if (newSelectedSlot != null && selectedSlot != null && newSelectedSlot == selectedSlot)
        {
            selectedSlot.sprite = normalBorder;
            selectedSlot = null;
            return;
        }

        //If we've already selected another slot, set that sprite back to normalBorder.
        if (selectedSlot != null)
        {
            selectedSlot.sprite = normalBorder;
        }

        //Based on if we're selecting or deselecting, update the selectedSlot.
        if (select)
        {
            selectedSlot = newSelectedSlot;
            selectedSlot.sprite = selectedBorder;
        }
        else
        {
            selectedSlot = null;
        }
    }

    public void DisplayTextInBox(string _text)
    {
        if (!textBox.activeSelf)
        {
            textBox.SetActive(true);
        }
        textboxText.text = _text;
        // readingText blocks movement, dropping and restarting until E closes the box.
        Player.instance.readingText = true;
    }

    public void ToggleUIObject(GameObject _obj, bool active)
    {
        if (active)
        {
            _obj.SetActive(true);
        }
        else
        {
            _obj.SetActive(false);
        }
    }

    IEnumerator FlickerE()
    {
        while (true)
        {
            // The interact hint blinks, spending 0.5 s on and 0.5 s off.
            eIndicator.SetActive(true);
            yield return new WaitForSeconds(.5f);
            eIndicator.SetActive(false);
            yield return new WaitForSeconds(.5f);
        }
    }
}
