/*
 * Shows frame time and FPS from an average that moves 10% toward each new unscaled frame time. A
 * steady 20 ms reads "20.0 ms (50)".
 */
using UnityEngine;
using TMPro;
using FrameWork;
using FrameWork.UI;
using CalviNor;

public class FPSDisplay : MonoBehaviour
{
	public TextMeshProUGUI fpsText;

	float deltaTime = 0.0f;

	void Update()
	{
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
		float ms = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.})", ms, fps);
		
		fpsText.text = text;
	}
}
