/*
 * Draws a horizontal compass strip. Each frame it places quest markers by the horizontal angle
 * between the camera's view and each marked object, shows each object's distance to the main
 * player, and slides a cardinal letter to the camera's heading. Markers come and go through
 * AddMarker and RemoveMarker, and are shown only if their index group has been enabled through
 * EnableMarker; group 0 starts enabled. The single instance lives in self for static access, and
 * RefreshHidden combines the local hidden flag with the showCompass setting.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Compass : Translatable
{
	[SerializeField] private float angle = 180;
	[SerializeField] private GameObject QuestMarkerPrefab;
	[SerializeField] private TextMeshProUGUI directionText;
	[SerializeField] private float markerHeight = 20;
	private bool hidden;

	private void Awake()
	{
		Compass.self = this;
		this.cam = Camera.main;
		this.canvas = base.gameObject.GetComponentInParent<Canvas>().gameObject;
		this.canvasX = this.canvas.GetComponent<RectTransform>().position.x;
		this.enabledMarkers.Add(0);
		RefreshHidden();
	}

	public override void ReloadText()
	{
		this.n = Translation.Text("UI/Compass", "N", false);
		this.e = Translation.Text("UI/Compass", "E", false);
		this.s = Translation.Text("UI/Compass", "S", false);
		this.w = Translation.Text("UI/Compass", "W", false);
	}

	public static void SetHidden(bool hidden)
	{
		Compass.self.hidden = hidden;
		RefreshHidden();
	}

	public static void RefreshHidden()
	{
		if (!self)
			return;
		Compass.self.gameObject.SetActive(!Compass.self.hidden && Settings.self.showCompass);
	}

	private void Update()
	{
		this.cam = Camera.main;
		if (!this.cam)
			return;
		Vector3 forward = this.cam.transform.forward;
		foreach (Compass.CompassMarker compassMarker in this.allMarker)
		{
			if (compassMarker.marker)
			{
				Vector3 normalized = (compassMarker.obj.transform.position - this.cam.transform.position).normalized;
				// num is the dot product of the two directions on the horizontal plane; dividing
				// it by both horizontal lengths gives the cosine, and Acos turns that into degrees
				// between 0 and 180.
				float num = forward.x * normalized.x + forward.z * normalized.z;
				float num2 = Mathf.Sqrt(Mathf.Pow(forward.x, 2f) + Mathf.Pow(forward.z, 2f));
				float f = Mathf.Sqrt(Mathf.Pow(normalized.x, 2f) + Mathf.Pow(normalized.z, 2f));
				float num3 = Mathf.Acos(num / (num2 * f)) * 180f / 3.1415927f;
				// Acos carries no sign, so the side comes from the object's x in camera space:
				// positive to the right, negative to the left.
				float up = Mathf.Sign(this.cam.transform.InverseTransformPoint(compassMarker.obj.transform.position).x);
				RectTransform markerRectTransform = compassMarker.markerRectTransform;
				// 230 / angle is pixels per degree; with angle 180, an object 90 degrees to the
				// left sits at -115.
				markerRectTransform.localPosition = new Vector3(num3 * (230f / this.angle) * up, markerRectTransform.localPosition.y, markerRectTransform.localPosition.z);
				compassMarker.text.text = Mathf.Round(Vector3.Distance(PlayerInfo.GetMainPlayer().gameObject.transform.position, compassMarker.obj.transform.position)).ToString();
				// Beyond 30 degrees the distance text loses 0.2 alpha per degree and is gone at 35
				// degrees.
				if (num3 > 30)
				{
					float num4 = (num3 - 30) * 0.2f;
					compassMarker.text.color = new UnityEngine.Color(compassMarker.text.color.r, compassMarker.text.color.g, compassMarker.text.color.b, 1f - num4);
				}
				else
				{
					compassMarker.text.color = new UnityEngine.Color(compassMarker.text.color.r, compassMarker.text.color.g, compassMarker.text.color.b, 1);
				}
			}
		}
		uint num5 = 0;
		// The heading is the camera's forward flattened to the ground, measured clockwise from
		// world forward and brought into the range 0 to 360.
		float num6 = Vector3.SignedAngle(Vector3.forward, Vector3.ProjectOnPlane(this.cam.transform.forward, Vector3.up), Vector3.up);
		if (num6 < 0f)
		{
			num6 += 360f;
		}
		// Each 90 degrees removed steps one quadrant and leaves a remainder of at most 45. A
		// heading of 100 gives remainder 10 and quadrant 1 (E), while 350 takes four steps down to
		// -10, which is why case 4 also means N.
		while (num6 > 45f)
		{
			num6 -= 90f;
			num5 += 1U;
		}
		switch (num5)
		{
			case 0U:
			case 4U:
				this.directionText.text = this.n;
				break;
			case 1U:
				this.directionText.text = this.e;
				break;
			case 2U:
				this.directionText.text = this.s;
				break;
			case 3U:
				this.directionText.text = this.w;
				break;
		}
		// The letter is shifted against the remainder, so it sits at its true bearing on the
		// strip.
		this.directionText.rectTransform.anchoredPosition = new Vector3(-num6 * 230f / this.angle, this.directionText.rectTransform.anchoredPosition.y);
	}

	public void AddMarker(GameObject obj, Sprite icon, int index)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.QuestMarkerPrefab, base.gameObject.transform);
		Image[] componentsInChildren = gameObject.GetComponentsInChildren<Image>();
		// The prefab's second Image holds the icon; when a different sprite is given, the first
		// Image is hidden.
		Image image = componentsInChildren[1];
		if (image.sprite != icon)
		{
			componentsInChildren[0].gameObject.SetActive(false);
			image.sprite = icon;
		}
		image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, markerHeight);
		// Width keeps the sprite's aspect ratio: a 64 by 32 icon at height 20 is 40 wide.
		image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, icon.rect.width / icon.rect.height * markerHeight);
		Compass.CompassMarker item = new Compass.CompassMarker(obj, gameObject, index);
		this.allMarker.Add(item);
		gameObject.SetActive(this.enabledMarkers.Contains(index));
	}

	public void EnableMarker(int index, bool enable)
	{
		if (enable)
		{
			this.enabledMarkers.Add(index);
		}
		else
		{
			this.enabledMarkers.Remove(index);
		}
		// Only markers already added are switched here; later AddMarker calls read enabledMarkers
		// instead.
		foreach (Compass.CompassMarker compassMarker in this.allMarker)
		{
			if (compassMarker.index == index)
			{
				compassMarker.marker.SetActive(enable);
			}
		}
	}

	public void RemoveMarker(GameObject obj)
	{
		foreach (Compass.CompassMarker compassMarker in this.allMarker)
		{
			if (compassMarker.obj == obj)
			{
				// Breaking right after Remove is required, because continuing a foreach over a
				// changed List throws.
				this.allMarker.Remove(compassMarker);
				UnityEngine.Object.Destroy(compassMarker.marker);
				break;
			}
		}
	}

	public static Compass self;

	private string n;

	private string e;

	private string s;

	private string w;

	private GameObject canvas;

	private Camera cam;

	private float canvasX;

	private System.Collections.Generic.List<Compass.CompassMarker> allMarker = new System.Collections.Generic.List<Compass.CompassMarker>();

	private System.Collections.Generic.List<int> enabledMarkers = new System.Collections.Generic.List<int>();

	/// <summary>
	/// Holds a marked object, its UI marker, the marker's RectTransform and distance text, and its
	/// group index.
	/// </summary>
	public struct CompassMarker
	{
		public CompassMarker(GameObject obj, GameObject marker, int index)
		{
			this.obj = obj;
			this.marker = marker;
			this.markerRectTransform = marker.GetComponent<RectTransform>();
			this.text = marker.GetComponentInChildren<TextMeshProUGUI>();
			this.index = index;
		}
		public GameObject obj;

		public GameObject marker;

		public RectTransform markerRectTransform;

		public TextMeshProUGUI text;

		public int index;
	}
}
