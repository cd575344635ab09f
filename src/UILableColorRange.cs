/// <summary>
/// A run of characters [from, to) of a label's text drawn in one colour: color is the NGUI
/// colour tag of the run ("[rrggbb]"), taken out of the text and put back around each line.
/// </summary>
public class UILableColorRange
{
    public int from;
    public int to;
    public string color = string.Empty;
}
