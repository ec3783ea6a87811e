/*
 * Each frame, if boxRenderer is assigned and not destroyed, sets both sandschaum transforms to
 * scale[0] and the StartWithAnimation speed to 0. Otherwise it uses scale[1] and a speed of 0.5.
 */
using UnityEngine;

#pragma warning disable IDE0090

public sealed class FontaineMover : MonoBehaviour
{
	[SerializeField]
	StartWithAnimation treibsand;
	[SerializeField]
	Transform[] sandschaum = default;
	[SerializeField]
	Vector3[] scale = default;
	[SerializeField]
	Renderer boxRenderer;

	void Start()
	{
		// The serialized treibsand reference is replaced by the component on this same object.
		treibsand = GetComponent<StartWithAnimation>();
	}

    void Update()
    {
		ChangeHeight();
	}

	void ChangeHeight()
	{
		if (boxRenderer)
		{
			sandschaum[0].localScale = scale[0];
			sandschaum[1].localScale = scale[0];
			treibsand.speed = 0f;
		}
		else
		{
			sandschaum[0].localScale = scale[1];
			sandschaum[1].localScale = scale[1];
			treibsand.speed = .5f;
		}
	}
}
