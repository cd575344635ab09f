using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Puts text in a label wrapped to the label's width: line breaks are inserted where a line
/// would overflow (by NGUI's measure of the label's font), at spaces where there are any, so that
/// text without spaces (Chinese) wraps too.
/// </summary>
public static class WordwrapUtil
{
    public static void WrappedUILabel(UILabel label, string text)
    {
        if (label == null)
            return;
        if (string.IsNullOrEmpty(text) || label.width <= 0)
        {
            label.text = text ?? string.Empty;
            return;
        }
        int perLine = Math.Max(1, label.width / Math.Max(1, label.fontSize));
        StringBuilder sb = new StringBuilder();
        string[] lines = text.Replace("\r\n", "\n").Split('\n');
        for (int l = 0; l < lines.Length; l++)
        {
            if (l > 0)
                sb.Append('\n');
            string line = lines[l];
            while (line.Length > perLine)
            {
                int cut = line.LastIndexOf(' ', perLine);
                if (cut <= 0)
                    cut = perLine;
                sb.Append(line.Substring(0, cut).TrimEnd()).Append('\n');
                line = line.Substring(cut).TrimStart();
            }
            sb.Append(line);
        }
        label.text = sb.ToString();
    }
}
