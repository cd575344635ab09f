/// <summary>
/// Page of the role creation screen: the opening cut (CG), the career choice and the face
/// editor (DIY).
/// </summary>
public enum CurPage
{
    None = 0,
    CG = 1,
    Career_Page = 2,
    DIY_Page = 3,
}
