// Stand-in for the UI widget kit: plain widgets holding what the scripts set and read. Nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public float fillAmount;
	public Color color = new Color(1, 1, 1);
}

public class UIProgressBar : MonoBehaviour
{
	// The widget whose change is being handled, set for the handler's call.
	public static UIProgressBar current;
	public float value;
}

public class UISlider : UIProgressBar
{
	public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;
	public string value = "";
}

public class TweenAlpha : MonoBehaviour
{
	public float alpha = 1f;
	// Told by message when the tween has played.
	public GameObject eventReceiver;
	public string callWhenFinished;

	// A click plays the tween the other way, at once: shown fades out, hidden fades in.
	void OnClick()
	{
		alpha = alpha < 0.5f ? 1f : 0f;
		if (eventReceiver != null) eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
	}
}
