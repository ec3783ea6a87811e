/*
 * Provides the two-button end menu of the battle royale. Left and Right move the selection between
 * index 0 and index 1 and recolor the buttons. Confirm on 0 switches the score investigator into
 * view mode and shows the control instructions, and Confirm on 1 restarts the match.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class BattleRoyaleMenu: AbstractMenu
{
  [SerializeField] private ScoreInvestigator scoreInvestigator;
  [SerializeField] private GameObject controlInstructionsText;
  [SerializeField] private Image[] buttonFields;
  /// <summary>
  /// Stays 0 or 1, because Left only decrements from 1 and Right only increments from 0;
  /// buttonFields needs at least two entries.
  /// </summary>
  private uint selected;

  // ReSharper disable once UnusedMember.Global
  public sealed override bool isCloseable => false;

  // ReSharper disable once UnusedMember.Global
  public sealed override bool Confirm()
  {
    switch (selected)
    {
      case 0:
        // View mode exists only on ScoreInvestigatorBattleRoyale; with any other investigator,
        // confirming on 0 changes nothing.
        if (scoreInvestigator is ScoreInvestigatorBattleRoyale scoreInvestigatorBattleRoyale)
        {
          scoreInvestigatorBattleRoyale.isViewMode = true;
          controlInstructionsText.SetActive(true);
          scoreInvestigatorBattleRoyale.isViewMode = true;
        }
        break;
      case 1:
        scoreInvestigator.RestartBattleRoyale();
        break;
    }
    return true;
  }

  // ReSharper disable once UnusedMember.Global
  public sealed override bool Left()
  {
    if (selected == 1) { selected--; }
    RecalculateImages();
    return true;
  }

  // ReSharper disable once UnusedMember.Global
  public sealed override bool Right()
  {
    if (selected == 0) { selected++; }
    RecalculateImages();
    return true;
  }

  protected sealed override void RecalculateImages()
  {
    // Resets every button to defaultColor first, so that only the selected button keeps
    // selectedColor.
    for (int i = 0; i < buttonFields.Length; i++) { buttonFields[i].color = defaultColor; }
    buttonFields[selected].color = selectedColor;
  }
}
