using System;

/// <summary>
/// A couple skill of the marriage: the skill group id and the experience gathered in it (the
/// level follows from the experience, NewMarriageManager.GetSkillByGroupIDAndExp).
/// </summary>
public class SkillInfoForMarraige
{
    public uint m_id;
    public uint m_exp;
}
