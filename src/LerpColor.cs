/*
 * Sets the color of the Image on the same object from a gradient, starting at the gradient's end
 * and clamping later inputs to 0–1.
 */
using UnityEngine;
using UnityEngine.UI;

public class LerpColor : MonoBehaviour
{
	public Gradient gradient;

	Image image;

	void Awake()
	{
		image = GetComponent<Image>();
		image.color = gradient.Evaluate(1.0f);
	}

	public void UpdateColor(float t)
	{
		t = Mathf.Clamp(t, 0, 1);
		image.color = gradient.Evaluate(t);
	}
}
