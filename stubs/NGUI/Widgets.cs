// Stand-in for the UI widget kit: plain widgets holding what the scripts set and read; sliders and lists tell their receivers. Nothing is drawn.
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

// A widget that tells its receiver (eventReceiver, by the message functionName), as the kit's current widget, of
// its first value when it starts and of each later change. A change made by the handler itself tells nobody.
public class UIValueWidget<W, V> : MonoBehaviour where W : UIValueWidget<W, V>
{
	public static W current;
	public GameObject eventReceiver;
	public string functionName;
	V held;
	bool started, telling;

	public V value
	{
		get { return held; }
		set
		{
			bool changed = !Equals(held, value);
			held = value;
			if (changed && started) Tell();
		}
	}

	void Start()
	{
		started = true;
		Tell();
	}

	void Tell()
	{
		if (telling || eventReceiver == null) return;
		telling = true;
		current = (W) this;
		eventReceiver.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
		current = null;
		telling = false;
	}
}

public class UIProgressBar : UIValueWidget<UIProgressBar, float> { }

public class UISlider : UIProgressBar
{
	public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UIPopupList : UIValueWidget<UIPopupList, string> { }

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
