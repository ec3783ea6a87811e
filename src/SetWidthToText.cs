/*
 * Resizes this UI box and its text box every frame to fit the text's preferred width, padding with
 * the box height captured in Awake. Above 200 units the text width is halved first, so a width of
 * 300 with height 40 gives a box of 230 and a text width of 190.
 */
using UnityEngine;
using TMPro;
#nullable disable
public sealed class SetWidthToText : MonoBehaviour
{
  [SerializeField]
  private TextMeshProUGUI text;
  private RectTransform rectTransform;
  private Vector2 size;
  private Vector2 textSize;

  private void Awake()
  {
    this.rectTransform = this.GetComponent<RectTransform>();
    this.size = this.rectTransform.sizeDelta;
    this.textSize = this.text.rectTransform.sizeDelta;
  }

  private void Update()
  {
    if ((double) this.text.preferredWidth > 200.0)
    {
      this.size.x = (float) (((double) this.text.preferredWidth / 2.0) + ((double) this.size.y * 2.0));
      this.textSize.x = (float) (((double) this.text.preferredWidth / 2.0) + (double) this.size.y);
    }
    else
    {
      this.size.x = this.text.preferredWidth + this.size.y * 2f;
      this.textSize.x = this.text.preferredWidth + this.size.y;
    }
    this.rectTransform.sizeDelta = this.size;
    this.text.rectTransform.sizeDelta = this.textSize;
  }
}
