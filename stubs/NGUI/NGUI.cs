// Stand-in for the NGUI widgets the game's scripts use: not the real NGUI. Widgets keep their
// state; nothing is drawn. TypewriterEffect types its label's text out over time.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color { get; set; } = Color.white;
    /// <summary>The colour's alpha.</summary>
    public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }
    public int depth { get; set; }
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}

public class UISprite : UIWidget
{
    public string spriteName { get; set; }
}

public class UIButton : MonoBehaviour
{
    public string normalSprite { get; set; }
}

/// <summary>From when it is enabled, shows its label's text at charsPerSecond, then calls onFinished once.</summary>
public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 20;
    public Action onFinished;
    string fullText;
    float shown;

    void OnEnable() { fullText = null; shown = 0; }

    void Update()
    {
        UILabel label = GetComponent<UILabel>();
        if (fullText == null) fullText = label.text;
        if (shown >= fullText.Length) return;
        shown = Math.Min(fullText.Length, shown + charsPerSecond * Time.deltaTime);
        label.text = fullText.Substring(0, (int)shown);
        if (shown >= fullText.Length) onFinished?.Invoke();
    }
}
