/*
 * Animates a UILabel from a start number to a target over a set time, and can end with a short
 * scale tween. SetData resets the state, records the start, target and time, and shows the start
 * value. StartRolling sets the rolling flag. Update then moves the shown value by a fixed rate per
 * second until it lands exactly on the target.
 */
using UnityEngine;

public class RollingNumEffect: MonoBehaviour
{
    public enum NumType
    {
        _4Int,
        _4Float,
    }

    public enum RollType
    {
        _Add,
        _Reduce,
    }

    UILabel label = null;
    NumType numType;
    // 每秒循环速度
    float speed = 0;
    float time = 2;
    float tempData = 0;
    float allDeltaData = 0;
    float goalData = 0;
    float startData = 0;
    string prefix = "";
    string suffix = "";
    bool rolling = false;
    bool needScale = true;
    TweenScale scale;

    RollType rollType = RollType._Reduce;

    /// <summary>
    /// Takes the label from this GameObject, but SetData replaces it with the label it is given.
    /// </summary>
    void Start()
    {
        label = this.GetComponent<UILabel>();
    }

    public void SetData(UILabel _label, float _data, float _startData = 0, string _prefix = "", string _suffix = "", float _time = 2)
    {
        label = _label;
        label.color = Color.green;
        // Clear writes to label, so label must be assigned first, as it is on the line above.
        Clear();
        startData = _startData;
        goalData = _data;
        // Stored as start minus goal; for 100 → 40 this is 60, and for 40 → 100 it is -60.
        allDeltaData = startData - goalData;
        tempData = 0;
        time = _time;
        // 每秒速度 = 总数据差值 / 循环时间(秒)
        speed = allDeltaData / time;
        prefix = _prefix;
        suffix = _suffix;
        // The number is concatenated into the format string, while prefix and suffix fill
        // placeholders {0} and {1}.
        label.text = string.Format("{0}" + System.Convert.ToInt32(startData) + "{1}", prefix, suffix);
    }

    public void StartRolling(bool _needScale = true, RollType _rollType = RollType._Reduce)
    {
        needScale = _needScale;
        rollType = _rollType;
        rolling = true;
    }

    void Update()
    {
        if (!rolling)
            return;
        // With start 100, goal 40 and time 2, speed is 30 per second; at 60 fps each frame adds
        // 0.5, and the shown value falls from 100 toward 40.
        float curDeltaData = speed * Time.deltaTime;
        // A step that would reach or pass the full difference is clamped to it, which makes the
        // equality test below exact. A difference of 0 stops the animation on the first frame.
        if (Mathf.Abs(tempData + curDeltaData) < Mathf.Abs(allDeltaData))
            tempData = tempData + curDeltaData;
        else
            tempData = allDeltaData;

        if (numType == NumType._4Int)
            label.text = string.Format("{0}" + System.Convert.ToInt32(startData - tempData) + "{1}", prefix, suffix);
        else
            label.text = string.Format("{0}" + (startData - tempData).ToString("0") + "{1}", prefix, suffix);
        if (tempData == allDeltaData)
        {
            rolling = false;
            // The final text is taken from goalData rather than the running value, so the exact
            // target is shown.
            label.text = string.Format("{0}" + System.Convert.ToInt32(goalData) + "{1}", prefix, suffix);
            if (!needScale)
                return;
            scale = this.GetComponent<TweenScale>();
            // 如果没有大小缩放tween，则加上
            if (scale == null)
            {
                scale = this.gameObject.AddComponent<TweenScale>();
                label.transform.localScale = Vector3.one;
                scale.from = Vector3.one;
                scale.to = new Vector3(0.98f, 0.98f, 0.98f);
                scale.duration = 0.1f;
                scale.delay = 0.1f;
                scale.style = UITweener.Style.Once;
                scale.PlayForward();
            }
        }
    }

    /// <summary>
    /// Resets the shown text and all values, with the duration going back to the 2-second default.
    /// </summary>
    public void Clear()
    {
        label.text = "";
        goalData = 0;
        startData = 0;
        speed = 0;
        tempData = 0;
        prefix = "";
        suffix = "";
        time = 2;
    }
}
