using System;

/// <summary>
/// Enum to define certain player types for easier processing of multiple 
/// methods that customize certain behaviours based on the player type that
/// a certain player currently is. Note that this list is open for expansion
/// so we can add and modify available controller options to produce different
/// player types based on our needs
/// </summary>
public enum PlayerType
{
    /// <summary>
    /// Local is zero, so an unset PlayerType reads as Local, not Guest.
    /// </summary>
    Local,
    Guest,
    AI,
    Observer
}
