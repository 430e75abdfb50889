// Stand-in for the NGUI library, which is not here: a small working replacement with only the members
// the game calls. Widgets hold their text, sprite and colours; nothing is drawn.
using System.Globalization;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public Color gradientTop = Color.white;
    public Color gradientBottom = Color.white;
    public float alpha { get => color.a; set => color.a = value; }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName = "";
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UISlider : MonoBehaviour
{
    float _value;
    public UIWidget foregroundWidget;
    public float value { get => _value; set => _value = Mathf.Clamp01(value); }
}

/// <summary>Lays the active children out in rows of maxPerLine (0: one row), left to right, top to bottom.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200;
    public float cellHeight = 200;
    public int maxPerLine;

    public void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            int column = maxPerLine > 0 ? index % maxPerLine : index;
            int row = maxPerLine > 0 ? index / maxPerLine : 0;
            child.localPosition = new Vector3(column * cellWidth, -row * cellHeight);
            index++;
        }
    }
}

/// <summary>Moves its value from `from` to `to` over duration seconds once played forward.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1;
    float factor;
    bool playing;

    public void ResetToBeginning()
    {
        factor = 0;
        Apply(0);
    }

    public void PlayForward() { playing = true; }

    protected void Update()
    {
        if (!playing) return;
        factor = duration > 0 ? Mathf.Clamp01(factor + Time.deltaTime / duration) : 1;
        Apply(factor);
        playing = factor < 1;
    }

    protected abstract void Apply(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Apply(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Apply(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;

    protected override void Apply(float factor)
    {
        var widget = GetComponent<UIWidget>();
        if (widget != null) widget.alpha = from + (to - from) * factor;
    }
}

public class UIDragDropItem : MonoBehaviour
{
    protected virtual void OnDragStart() { }
    protected virtual void OnDragDropRelease(GameObject surface) { }

    /// <summary>Stand-in only: what a drag of this item released over the surface calls.</summary>
    public void DragOnto(GameObject surface)
    {
        OnDragStart();
        OnDragDropRelease(surface);
    }
}

public static class NGUIText
{
    /// <summary>Six hex digits (RRGGBB) from offset, as a colour.</summary>
    public static Color ParseColor24(string hex, int offset)
    {
        float Channel(int at) => int.Parse(hex.Substring(offset + at, 2), NumberStyles.HexNumber) / 255f;
        return new Color(Channel(0), Channel(2), Channel(4));
    }
}
