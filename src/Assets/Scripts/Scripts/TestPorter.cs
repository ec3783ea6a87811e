/*
 * Builds a teleport list with one button per spawn, including every CheckPoint found at start.
 * Arrow keys move a selection index that is kept in step with the EventSystem, and each step
 * scrolls the content panel by 10 units. Space or a click moves the main player to the chosen
 * spawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public sealed class TestPorter : MonoBehaviour
{
    public RectTransform contentPanel;
    public RectTransform scrollRectTransform;
    private RectTransform defaultTransform;
    /// <summary>
    /// Saved in Start so that wrapping past the last entry can reset the scroll position.
    /// </summary>
    private Vector2 defaultAnchoredPosition;
    /// <summary>
    /// Index into buttonList; only the arrow-key handling changes it.
    /// </summary>
    int selection = 0;
    RectTransform selectedRectTransform;

    public GameObject porte;
    public GameObject buttonTemplate;

    public List<GameObject> buttonList;
    /// <summary>
    /// Found checkpoints are appended, so any entries set in the inspector come first and get
    /// buttons too.
    /// </summary>
    public List<GameObject> spawns;

    void Start()
    {
        defaultTransform = contentPanel;
        defaultAnchoredPosition = contentPanel.anchoredPosition;

        foreach (CheckPoint point in FindObjectsOfType<CheckPoint>()) {
            spawns.Add(point.gameObject);
        }

        for (int i = 0; i < spawns.Count; i++)
        {
            GameObject button = Instantiate(buttonTemplate);

            button.SetActive(true);

            button.GetComponent<TeleportButton>().SetText(spawns[i].name);
            button.GetComponent<TeleportButton>().SetTransform(spawns[i].transform);
            // Passing false keeps the clone's local layout values under the template's parent.
            button.transform.SetParent(buttonTemplate.transform.parent, false);
            buttonList.Add(button);

        }
        // Needs at least one spawn; with an empty list this index is out of range.
        EventSystem.current.SetSelectedGameObject(buttonList[0]);
    }

    private void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            // Restores a selection in the EventSystem when it was lost, without touching the
            // selection index.
            EventSystem.current.SetSelectedGameObject(buttonList[0]);
        }
        GameObject selectedButton = EventSystem.current.currentSelectedGameObject;


        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (selection < buttonList.Count - 1)
            {
                selection++;
                EventSystem.current.SetSelectedGameObject(buttonList[selection]);
                contentPanel.anchoredPosition = new Vector2(contentPanel.anchoredPosition.x, contentPanel.anchoredPosition.y + 10f);
            }
            else if (selection >= buttonList.Count - 1)
            {
                // Wraps around: with 3 buttons, Down at index 2 returns to 0 and restores the
                // saved panel position.
                selection = 0;
                contentPanel.anchoredPosition = defaultAnchoredPosition;
                EventSystem.current.SetSelectedGameObject(buttonList[0]);
                print(EventSystem.current.currentSelectedGameObject);
            }
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // Up stops at the first entry and does not wrap.
            if (selection > 0)
            {
            selection--;
            EventSystem.current.SetSelectedGameObject(buttonList[selection]);
            contentPanel.anchoredPosition = new Vector2(contentPanel.anchoredPosition.x, contentPanel.anchoredPosition.y - 10f);
            }
        }
        selectedRectTransform = selectedButton.GetComponent<RectTransform>();

        if (Input.GetKeyDown(KeyCode.Space)){
            // Moves only the position; the player's rotation is left as it was.
            PlayerInfo.GetMainPlayer().transform.position = buttonList[selection].GetComponent<TeleportButton>().GetPort().position;
        }

        print(selection);
    }

    public void ButtonClicked(Transform port)
    {
        PlayerInfo.GetMainPlayer().transform.position = port.position;
    }

    public void activatePorter() {
        porte.SetActive(!porte.activeSelf);
    }
}
