using System;

/// <summary>
/// Limits of the portrait photos of the ID card: the bytes sent in one upload message and the
/// number of photos a card holds.
/// </summary>
public static class PersonalityPanelLogic
{
    public const int picEveryMaxLength = 10240;
    public const int picMaxLength = 6;
}
