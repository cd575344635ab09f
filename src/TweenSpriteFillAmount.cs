using UnityEngine;

/// <summary>
/// Tweens a sprite's fill amount (a cooldown or buff timer running down).
/// </summary>
public class TweenSpriteFillAmount : UITweener
{
    public float from = 1f;
    public float to = 0f;

    private UISprite m_sprite;

    public UISprite cachedSprite
    {
        get
        {
            if (m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }
            return m_sprite;
        }
    }

    public float value
    {
        get { return cachedSprite != null ? cachedSprite.fillAmount : 0f; }
        set
        {
            if (cachedSprite != null)
            {
                cachedSprite.fillAmount = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    /// <summary>
    /// Runs the sprite's fill from from to to over duration seconds.
    /// </summary>
    public static TweenSpriteFillAmount Begin(UISprite sprite, float duration, float from, float to = 0f)
    {
        if (sprite == null)
        {
            return null;
        }
        TweenSpriteFillAmount comp = UITweener.Begin<TweenSpriteFillAmount>(sprite.gameObject, duration);
        comp.from = from;
        comp.to = to;
        comp.value = from;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
