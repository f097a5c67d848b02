// Stand-in for the NGUI user-interface library: widgets keep what is set, UIRoot computes its
// pixel size adjustment, UIEventListener keeps the callbacks a tap would invoke. Nothing is drawn.
// NGUITools and BetterList are its helpers: the layer of a hierarchy, and a growable list.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] protected Color mColor = Color.white;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }
}

public class UILabel : UIWidget
{
    [SerializeField] private string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public class UISprite : UIWidget
{
    public string spriteName = "";

    [SerializeField] private float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UIScrollView : MonoBehaviour
{
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

/// <summary>
/// Lays its active children out in rows of maxPerLine cells (one row when 0), now on Reposition
/// or on its next update after repositionNow is set.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public bool repositionNow;

    public void Reposition()
    {
        repositionNow = false;
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                int x = maxPerLine > 0 ? index % maxPerLine : index;
                int y = maxPerLine > 0 ? index / maxPerLine : 0;
                child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, 0f);
                index++;
            }
        }
    }

    private void Update()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }
}

/// <summary>
/// No language table is loaded, so a key reads as itself.
/// </summary>
public static class Localization
{
    public static string Get(string key)
    {
        return key;
    }
}

/// <summary>
/// Keeps the UI at a fixed height (Constrained) or at the screen height within limits (Flexible),
/// and turns a screen height into the size of one pixel in UI units.
/// </summary>
public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        Flexible,
        Constrained
    }

    public Scaling scalingStyle = Scaling.Constrained;
    public int manualHeight = 1080;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    public float GetPixelSizeAdjustment(int height)
    {
        height = Mathf.Max(2, height);
        if (scalingStyle == Scaling.Flexible)
        {
            return (float)Mathf.Clamp(height, minimumHeight, maximumHeight) / height;
        }

        return (float)manualHeight / height;
    }
}

/// <summary>
/// Holds the callbacks of a widget; a tap is simulated by invoking them with the widget's object.
/// </summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }

        return listener;
    }
}

public static class NGUITools
{
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }
}

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[0];
    public int size;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (size == buffer.Length)
        {
            System.Array.Resize(ref buffer, System.Math.Max(32, size * 2));
        }
        buffer[size++] = item;
    }

    public void Clear()
    {
        size = 0;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; i++)
        {
            yield return buffer[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
