/*
 * Tracks which essences a cube has been coloured with. When its EssenceObject applies an essence,
 * a colour not yet used is saved after a short delay, shown on its sides, and on the sixth colour
 * the cube starts its final move. A repeated colour plays the wrong-colour animation, particle and
 * event instead. Saved colours are restored in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;

public sealed class CubeColorChanger : MonoBehaviour
{
    [SerializeField]
    private VerwandelndeFluesseSaveManager saveManager;
    private CubeMovementHandler mover;
    private EssenceObject essenceObject;
    [SerializeField]
    private UltEvent onWrongColor, onCorrectColor;
    
    private Essence activeMaterial;
    private List<Essence> coloredSides = new List<Essence>();
    private CubeParts cubePartList;

    /// <summary>
    /// Colours are added only when not yet in the list, so six entries means every side is
    /// coloured.
    /// </summary>
    private bool isCompletlyColored => coloredSides.Count == 6;
    public int attachedColorCount => coloredSides.Count;
    
    private void Awake()
    {
        essenceObject = GetComponent<EssenceObject>();
        cubePartList = GetComponent<CubeParts>();
        activeMaterial = null;
    }


    private void Start()
    {
        // Searches from the parent upward, so the movement handler sits on an ancestor rather than
        // on this object.
        mover = transform.parent.GetComponentInParent<CubeMovementHandler>();
        essenceObject.applyEvent += OnEssenceApply;
        LoadSaveData();
    }

    

    private void OnEssenceApply()
    {
        // activeMaterial stays null in the shown code, so this skips applies that leave no current
        // essence.
        if (activeMaterial == essenceObject.currentEssence)
            return;
        HandleNewColor();
        // Clears the essence after handling so the next apply is judged on its own.
        essenceObject.currentEssence = null;
    }

    public void ApplyColor(Essence kind)
    {
        cubePartList.SetSideColors(kind);
        // Reaching six colours here, including during LoadSaveData, starts the final move at once.
        if (isCompletlyColored)
            mover.InitializeFinalMove();
    }

    private void LoadSaveData()
    {
        // The list is rebuilt from the save manager so the restored cube shows exactly the saved
        // sides.
        coloredSides.Clear();
        foreach (var color in saveManager.colors)
        {
            coloredSides.Add(color);
        }

        foreach (var color in coloredSides)
        {
            ApplyColor(color);
        }
    }

    private void HandleNewColor()
    {
        if (CheckIfColorIsAllowed(essenceObject.currentEssence))
        {
            StartCoroutine(SettingNewColor());
            return;
        }

        ShowWrongColorAnimations();
    }

    private void ShowWrongColorAnimations()
    {
        mover.StartAnimation("WrongColor", false);
        GetComponent<Animator>().Play("FalseColor");
        cubePartList.EnableColoredParticle(essenceObject.currentEssence);
        onWrongColor.Invoke();
    }

    private bool CheckIfColorIsAllowed(Essence kind) => !coloredSides.Contains(kind);

    private IEnumerator SettingNewColor()
    {
        // StartCoroutine runs this part at once, so the essence is captured before OnEssenceApply
        // clears it.
        var currentEssence = essenceObject.currentEssence;
        
        yield return new WaitForSeconds(0.2f);
        // The 0.2-second wait comes before the colour is stored, shown and saved, so all three
        // happen together.
        coloredSides.Add(currentEssence);
        ApplyColor(currentEssence);
        saveManager.SaveColor(currentEssence);
        mover.StartAnimation("CorrectColor", true);
        onCorrectColor.Invoke();
    }
}
