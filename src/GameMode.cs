/*
 * Lists the match modes a game can be played in, Random through Siege.
 */
using System;

public enum GameMode
{
    Random,
    Domination,
    Conquest,
    OpenCombat,
    Siege
}
