using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

public class Player : MonoBehaviour
{
    public static Player instance;

    //The number of monsters the player can currently have in their possesison at once.
    //Starts as 1 and can go up to 6.
    public int maxMonsters;

    [SerializeField] private GameObject savedInteractables;  //Reference to the state of the parent game object that contains all possible monsters/trainers in the scene at the last checkpoint.
    [SerializeField] private GameObject currentInteractables; //Reference to the state of the parent game object that contains all possible monsters/trainers in the scene actively being interacted with.
    [SerializeField] private Collider2D playerCollider;       //Reference to the collider component on the player character object.
    [SerializeField] private PlayerCamera playerCam;          //Reference to the PlayerCamera script used to control movement of the camera.
    [SerializeField] private UIManager uiManager;             //Reference to the UIManager script used to control UI activity.
    [SerializeField] public Monster prevSelectedMonster;    //Reference to the currently selected monster at the last checkpoint.
    [SerializeField] public Monster selectedMonster;        //Reference to the currently selected monster.
    [SerializeField] private float moveSpeed;               //The speed with which the player moves from space to space.
    [SerializeField] private Tilemap colliderMap;           //The tilemap that contains the walls in the level.
    [SerializeField] public Animator animator;
    [SerializeField] private List<Monster> prevOwnedMonsters = new List<Monster>();

    [SerializeField] private string moveDirection = "";
    [SerializeField] private string facedDirection = "";

    public int currentLevel = 2;

    [SerializeField] public List<Monster> ownedMonsters = new List<Monster>();

    [SerializeField] private List<bool> levelsEntered;

    private Dictionary<string, KeyCode> keybinds;
    private Dictionary<string, Vector3> moveDirections;
    public bool readingText;
    public bool moving;
    public bool isAlreadyMoving;
    public bool jumping;
    [SerializeField] private bool onIce;
    [SerializeField] private bool prevOnIce;
    private Vector3 prevPosition;
    private int prevLevel;

    private Coroutine interactBufferCR;
    [SerializeField] private float bufferFrames;
    [SerializeField] private bool dropMonster;
    [SerializeField] private bool standingStill;

    private void Awake()
    {
        //Generates the singleton instance for the player on awake.
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Start adds the first party slot, so maxMonsters and the UI slot count go up together.
        // SelectMonster relies on them matching, since it treats maxMonsters as the highest valid
        // slot.
        maxMonsters += 1;
        uiManager.AddPartySlotUI();

        //Initializes the default keybinds for the game.
        keybinds = new Dictionary<string, KeyCode>
        {
            {"forward", KeyCode.W},
            {"back", KeyCode.S},
            {"right", KeyCode.D},
            {"left", KeyCode.A},
            {"interact", KeyCode.E},
            {"drop", KeyCode.Q},
            {"restart", KeyCode.R},
            {"select1", KeyCode.Alpha1},
            {"select2", KeyCode.Alpha2},
            {"select3", KeyCode.Alpha3},
            {"select4", KeyCode.Alpha4},
            {"select5", KeyCode.Alpha5},
            {"select6", KeyCode.Alpha6}
        };

        //Initializes a dictionary that allows movement to individual cells based on directions.
        moveDirections = new Dictionary<string, Vector3>
        {
            {"forward", new Vector3(0, 1, 0)},
            {"back", new Vector3(0, -1, 0)},
            {"right", new Vector3(1, 0, 0)},
            {"left", new Vector3(-1, 0, 0)}
        };

        // A checkpoint is taken at spawn, so a restart before any level end returns the player to
        // the starting cell and party.
        SaveGameState();

        //Starts coroutine that updates the player movement every frame.
        StartCoroutine(CharacterMovement());

        // Here moving is false, so the loop is skipped and Interact runs once with an empty
        // facedDirection. It returns early because the direction is not a key in moveDirections.
        StartCoroutine(InteractInputBuffer());

        // There is one flag per level number, indexed by the number in a level-end object's name
        // minus 1.
        for (int i = 0; i < 5; i++)
        {
            levelsEntered.Add(false);
        }
    }

    //Update is called once per frame
    void Update()
    {
        ReadInputs();
    }

    void FixedUpdate()
    {

    }

    //Stores the input actions collected from the user.
    void ReadInputs()
    {
        // The interact key is read before the readingText check so that E can still close an open
        // text box.
        if (Input.GetKeyDown(keybinds["interact"])) //If the interact key is pressed, restart the interaction buffer.
        {
            // Any pending buffered press is cancelled, so each press leads to at most one Interact
            // call.
            if(interactBufferCR != null)
            {
                StopCoroutine(interactBufferCR);
            }
            interactBufferCR = StartCoroutine(InteractInputBuffer());
        }

        if (readingText || jumping) //If the player is interacting, don't allow them to take any other actions.
        {
            return;
        }

        if (Input.GetKeyDown(keybinds["drop"]))
        {
            dropMonster = true;
        }

        if (Input.GetKeyDown(keybinds["restart"]))
        {
            LoadGameState();
        }

        //Moving the player.
        if (!onIce)
        {
            // A direction stays latched until its own key is released. When several keys are held,
            // the first in the order forward, back, right, left wins.
            if (moveDirection == "") //If the player is' currently not moving, then start moving them in that direction.
            {
                // While onIce is true none of this block runs, so moveDirection cannot change and
                // the slide continues until a non-ice cell is reached.
                if (Input.GetKey(keybinds["forward"]))
                {
                    moveDirection = "forward";
                }
                else if (Input.GetKey(keybinds["back"]))
                {
                    moveDirection = "back";
                }
                else if (Input.GetKey(keybinds["right"]))
                {
                    moveDirection = "right";
                }
                else if (Input.GetKey(keybinds["left"]))
                {
                    moveDirection = "left";
                }
                else
                {
                    moveDirection = "";
                }
            }
            else if (!Input.GetKey(keybinds[moveDirection])) //If the movement key is no longer pressed, stop player movement and animations.
            {
                moveDirection = "";
            }

            if(moveDirection != "") //Sets faced direction to the current being moved to, to be used for interacting.
            {
                facedDirection = moveDirection;
            }
        }

        //Setting a monster as the actively selected / primary.
        if (Input.GetKeyDown(keybinds["select1"]))
        {
            SelectMonster(1);
        }
        else if (Input.GetKeyDown(keybinds["select2"]))
        {
            SelectMonster(2);
        }
        else if (Input.GetKeyDown(keybinds["select3"]))
        {
            SelectMonster(3);
        }
        else if (Input.GetKeyDown(keybinds["select4"]))
        {
            SelectMonster(4);
        }
        else if (Input.GetKeyDown(keybinds["select5"]))
        {
            SelectMonster(5);
        }
        else if (Input.GetKeyDown(keybinds["select6"]))
        {
            SelectMonster(6);
        }
    }

    //Coroutine that lets the interact input button be pressed slightly early and will trigger the interaction after. This way, if they mess up, it still gets triggered after.
    IEnumerator InteractInputBuffer()
    {
        int elapsedFrames = 0;
        bool interacted = false;

        // This waits out the current step. If a text box opens during the wait, the buffered press
        // closes it instead of starting a new interaction.
        while(moving)
        {
            if (readingText)
            {
                interacted = true;
                Interact(facedDirection);
                break;
            }
            elapsedFrames++;
            yield return new WaitForFixedUpdate();
        }
        
        // The early press counts only if the step finished within bufferFrames fixed steps of it.
        if (elapsedFrames <= bufferFrames && !interacted)
        {
            Interact(facedDirection);
        }
    }

    //Performs the interaction with whatever is in front of the player.
    void Interact(string _facedDirection)
    {
        //If the player is reading text and presses E, close the text box and set readingtext to false.
        if (readingText)
        {
            uiManager.ToggleUIObject(uiManager.textBox, false);
            readingText = false;
            return;
        }

        if (moving || jumping)  //Don't allow interact inputs while in the process of moving.
        {
            return;
        }

        if (!moveDirections.ContainsKey(_facedDirection))   //Don't do an interaction in the case the player isn't facing a direction.
        {
            return;
        }

        //Gets the collider in the direction the player is facing.
        Collider2D hit = Physics2D.OverlapPoint(transform.position + moveDirections[_facedDirection]);

        //Only performs an interaction is an object is detected to interact with.
        if (hit != null)
        {
            IInteractable interactableObject = hit.gameObject.GetComponent<IInteractable>();
            if (interactableObject != null)  //Call the appropriate interface method.
            {
                bool isActivatable = interactableObject.CheckIfActivatable();
                string textboxText = interactableObject.GetTextboxText(isActivatable);
                if (textboxText != "")
                {
                    uiManager.DisplayTextInBox(textboxText);
                }

                if (isActivatable)
                {
                    interactableObject.Activate();
                }
            }
        }
    }

    //Saves the current state of the game to restore whenever the player restarts.
    void SaveGameState()
    {
        //Saves the current monsters that the player owns.
        for (int i = 0; i < ownedMonsters.Count; i++)
        {
            // The checkpoint list grows to match the party and is never shrunk.
            if (i >= prevOwnedMonsters.Count)
            {
                prevOwnedMonsters.Add(null);
            }
            prevOwnedMonsters[i] = ownedMonsters[i];
        }

        prevPosition = transform.position;
        prevLevel = currentLevel;

        //Saves the current monster that the player has selected.
        prevSelectedMonster = selectedMonster;

        // The old snapshot is deactivated and a fresh inactive clone is taken. Play therefore
        // never changes the snapshot itself.
        if (savedInteractables != null)
        {
            savedInteractables.SetActive(false);
        }
        savedInteractables = Instantiate(currentInteractables);
        savedInteractables.SetActive(false);
    }

    //Loads the previously saved game state.
    void LoadGameState()
    {
        currentInteractables.SetActive(false);
        // The snapshot is cloned rather than activated, so it stays intact for further restarts.
        currentInteractables = Instantiate(savedInteractables);
        currentInteractables.SetActive(true);

        transform.position = prevPosition;

        // Icons are hidden before the list is cleared, because UpdatePartyUI finds slots by the
        // monster's sprite.
        foreach (Monster monster in ownedMonsters)
        {
            if (monster != null)
            {
                uiManager.UpdatePartyUI(monster, false, ownedMonsters.IndexOf(monster));
            }
        }
        for (int i = 0; i < ownedMonsters.Count; i++)
        {
            ownedMonsters[i] = null;
        }

        //Updates player ownedMonsters and UI to show the monsters being loaded back.
        for (int i = 0; i < prevOwnedMonsters.Count; i++)
        {
            if (i >= ownedMonsters.Count)
            {
                ownedMonsters.Add(null);
            }
            ownedMonsters[i] = prevOwnedMonsters[i];
            uiManager.UpdatePartyUI(ownedMonsters[i], true, i);
        }

        //Loads the previously selected monster back into the player's control.
        uiManager.SelectMonsterInPartyUI(selectedMonster, false);
        selectedMonster = prevSelectedMonster;
        uiManager.SelectMonsterInPartyUI(selectedMonster, true);

        //Moves the camera back to the checkpoint's level.
        currentLevel = prevLevel;
        playerCam.MoveToLevel(currentLevel - 1);
    }

    void DropMonster(Monster _selectedMonster)
    {
        if (selectedMonster == null)
        {
            return;
        }

        // The player's own collider is turned off so that OverlapPoint reports what lies under the
        // player rather than the player.
        playerCollider.enabled = false;
        Collider2D hit = Physics2D.OverlapPoint(transform.position);
        playerCollider.enabled = true;

        if(hit != null)
        {
            Debug.Log("Collider detected: " + hit.gameObject.name);
            if(hit.gameObject.tag == "NonPlacable" || hit.gameObject.tag == "Ice" || hit.gameObject.tag == "LevelEnd" || hit.gameObject.tag == "Spikes")
            {
                uiManager.DisplayTextInBox("You can't drop that here");
                return;
            }
        }
        uiManager.SelectMonsterInPartyUI(_selectedMonster, false);
        uiManager.UpdatePartyUI(_selectedMonster, false, ownedMonsters.IndexOf(selectedMonster));
        // _selectedMonster must be in ownedMonsters, because IndexOf returns -1 otherwise. The
        // slot is cleared to null so the other monsters keep their positions.
        ownedMonsters[ownedMonsters.IndexOf(_selectedMonster)] = null;
        _selectedMonster.transform.position = transform.position;
        _selectedMonster.transform.SetParent(currentInteractables.transform);
        selectedMonster = null;
    }

    void SelectMonster(int _slotNum)
    {
        // Slot numbers run from 1 to 6, and slots above the current maxMonsters are ignored.
        if(_slotNum > maxMonsters)
        {
            return;
        }
        //Retrieves the corresponding monster being selected for the chosen player slot, if any.
        Monster monsterToSelect = uiManager.GetMonsterAtUISlot(_slotNum);
        if (monsterToSelect != null)
        {
            // Pressing the key of the already selected monster deselects it.
            if (selectedMonster == monsterToSelect)
            {
                uiManager.SelectMonsterInPartyUI(selectedMonster, false);
                selectedMonster = null;
            }
            else
            {
                selectedMonster = monsterToSelect;
                uiManager.SelectMonsterInPartyUI(selectedMonster, true);
            }
        }
    }

    //Adds the monster given to the player's party.
    public void AddMonsterToParty(Monster _monster)
    {
        bool added = false;
        // The first empty slot is reused so that party positions stay stable. The list grows only
        // when there is no gap.
        for (int i = 0; i < ownedMonsters.Count(); i++)
        {
            if (ownedMonsters[i] == null && !added)
            {
                ownedMonsters[i] = _monster;
                added = true;
            }
        }

        if (!added)
        {
            ownedMonsters.Add(_monster);
        }

        //Moves the monster away from its map position and assigns the player as its parent.
        _monster.transform.position = new Vector3(1000, 1000, 1000);
        _monster.transform.SetParent(transform);

        //Updates the UI to show the monster's icon in the party.
        uiManager.UpdatePartyUI(_monster, true, ownedMonsters.IndexOf(_monster));
    }

    //Moves the player over time to the next cell over.
    IEnumerator CharacterMovement()
    {
        while (true)
        {
            if (moveDirection != "" && !readingText && !playerCam.camMoving && !jumping && moveDirections.ContainsKey(moveDirection))
            {
                Vector3 targetPosition = transform.position + moveDirections[moveDirection];

                //Triggers movement animation.
                animator.SetTrigger(moveDirection);
                if(moveDirection == "left")
                {
                    transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                }
                else
                {
                    transform.rotation = Quaternion.identity;
                }

                //First time the player moves, since they start at rest, provide a slight delay for fluid movement.
                if (!isAlreadyMoving && !prevOnIce || prevOnIce && standingStill)
                {
                    Debug.Log("Not already moving");
                    yield return new WaitForSeconds(0.1f);
                }

                isAlreadyMoving = true;

                // The conditions are checked again because the key may have been released, or a
                // text box opened, during the delay.
                if (moveDirection != "" && !readingText && !playerCam.camMoving && !jumping)
                {
                    playerCollider.enabled = false;
                    // The cell under the player is sampled before stepping, so the level-end check
                    // below uses the tile the step started from.
                    Collider2D hit = Physics2D.OverlapPoint(transform.position);
                    playerCollider.enabled = true;
                    // Up gives +1 and down gives -1, while left and right give 0, so sideways
                    // steps never trigger a level transition.
                    float upOrDown = moveDirections[moveDirection].y;

                    if (CheckIfWalkable(targetPosition))    //Check to make sure the position the player is moving to is walkable.
                    {
                        moving = true;
                        standingStill = false;

                        // MoveTowards returns the target exactly once it is within moveSpeed, so
                        // this equality check ends the loop. Each fixed step moves at most
                        // moveSpeed units.
                        while (transform.position != targetPosition)    //Moving the player to the target position.
                        {
                            Debug.Log("Moving player");
                            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed);
                            yield return new WaitForFixedUpdate();
                        }
                        // This marks the player as still if no further step begins within 0.1 s.
                        StartCoroutine(StandingStill());
                    }
                    else
                    {
                        moving = false;
                    }

                    if (hit != null)
                    {
                        Debug.Log("Found object: " + hit.gameObject.name);

                        if (hit.gameObject.tag == "LevelEnd")
                        {
                            if (upOrDown == 1)
                            {
                                LevelTransition(true, hit.gameObject);
                            }
                            else if (upOrDown == -1)
                            {
                                LevelTransition(false, hit.gameObject);
                            }
                        }
                    }
                }
            }
            else if (moveDirection == "")
            {
                isAlreadyMoving = false;
            }

            //If player is not already moving (came from an ice block) trigger idle animation.
            animator.SetTrigger("idle");

            //Players are always gonna be considered 'not' moving after a movement apart from if they're on ice.
            if (!isAlreadyMoving)
            {
                moving = false;
            }

            //Drops a monster if the dropMonster flag is toggled.
            if (dropMonster)
            {
                dropMonster = false;
                DropMonster(selectedMonster);
            }

            yield return null;

            

        }
        
    }
    IEnumerator StandingStill()
    {
        yield return new WaitForSeconds(0.1f);
        // standingStill is set only if no new step has started during the wait.
        if (!moving)
        {
            standingStill = true;
        }
        
    }

    /// <summary>
    /// A cell is walkable when it is empty or its collider is a trigger. Solid colliders block. As
    /// a side effect, this sets onIce from the target cell and prevOnIce from the current cell.
    /// </summary>
    bool CheckIfWalkable(Vector3 worldPosition)
    {
        playerCollider.enabled = false;
        Collider2D currentHit = Physics2D.OverlapPoint(transform.position);
        playerCollider.enabled = true;
        Collider2D hit = Physics2D.OverlapPoint(worldPosition);

        //If what the player's currently standing on is ice, they want to be against a wall even if what they're trying to move to is a hole.

        if (currentHit != null)
        {
            if (currentHit.gameObject.tag == "Ice")
            {
                prevOnIce = true;
            }
            else
            {
                prevOnIce = false;
            }
        }
        else
        {
            prevOnIce = false;
        }
            
        if (hit != null)
        {
            Debug.Log("Found: " + hit.gameObject.name);
            if (hit.gameObject.tag == "Ice")
            {
                Debug.Log("On Ice");
                onIce = true;
            }
            else
            {
                onIce = false;
            }
            if (hit.isTrigger)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        onIce = false;
        return true;
    }

    void LevelTransition(bool advance, GameObject _finish)
    {
        // The player advances only through the finish whose number equals currentLevel, and goes
        // back only through the one for currentLevel - 1. For example, with currentLevel 2,
        // "Finish2" stepped onto going up sets currentLevel to 3 and moves the camera to index 2.
        if (advance && currentLevel - 1 == GetIntFromString(_finish.name)-1)  //advance = true if standing on the entrance and top, false if landing on the exit and bottom
        {
            currentLevel++;
            playerCam.MoveToLevel(currentLevel-1);  //Converts it to index in the list of camera coords.

            // The finish moves one tile in the direction of travel.
            _finish.transform.position += new Vector3(0, 1, 0);
        }
        else if(!advance && currentLevel - 2 == GetIntFromString(_finish.name) - 1)
        {
            currentLevel--;
            playerCam.MoveToLevel(currentLevel-1);  //Converts it to index in the list of camera coords.

            _finish.transform.position += new Vector3(0, -1, 0);
        }

        // The level number is taken from the finish object's name; for example "Finish3" gives 3
        // and index 2. The first time each level end is reached, a checkpoint is saved, after the
        // move, so that it holds the new level and the finish under the player.
        if (!levelsEntered[GetIntFromString(_finish.name)-1])
        {
            // Reaching the level end numbered 3 for the first time adds a party slot.
            if(GetIntFromString(_finish.name) - 1 == 2)
            {
                AddPartySlot();
            }
            if(GetIntFromString(_finish.name) == 4)
            {
                SceneManager.LoadScene("Complete");
            }
            levelsEntered[GetIntFromString(_finish.name) - 1] = true;
            SaveGameState();
        }
    }

    void AddPartySlot()
    {
        maxMonsters++;
        uiManager.AddPartySlotUI();
        uiManager.DisplayTextInBox("Party slot added!");
    }

    private int GetIntFromString(string _str)
    {
        // Only the first run of digits is used, and a name without digits gives 0.
        Match match = Regex.Match(_str, @"\d+");
        if (match.Success)
        {
            return int.Parse(match.Value);
        }
        else
        {
            return 0;
        }
    }
}
