/*
 * Shows a smoothed frame time and frame rate, refreshed every UpdateFrequency seconds and colored
 * from a gradient.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
	[SerializeField]
	private Text _text;

	[SerializeField]
	private Gradient _colors;

	private float timer, deltaTime;

	[SerializeField]
	private float UpdateFrequency = 1.0f;

	void countfps ()
	{
		float ms = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format ("{0:0.0} ms ({1:0.} fps)", ms, fps);
		_text.text = text;

		// 30 fps samples the middle of the gradient, 60 fps its end.
		Color color = _colors.Evaluate (fps / 60.0f);
		_text.color = color;
	}
	void Update ()
	{
		timer += Time.deltaTime;
		// Moves the average 10% toward this frame: an average of 0.02 with a 0.03 frame becomes
		// 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		if (timer >= UpdateFrequency) {
			timer = 0.0f;
			countfps ();
		}

	}
}
