/*
 * Static race configuration held without an instance: difficulty, spawn and map paths, checkpoint
 * scoring, vehicle paths, mode, opponent type and a race length defaulting to 180.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RaceSettings
{
    public static Difficulty difficulty;

    public static string spawnPointsPath;

    public static int checkpointScore;
    public static int checkpointAmmount;

    public static List<string> vehiclePaths;

    public static GameMode gameMode = GameMode.Jam;
    public static OpponentsType opponents = OpponentsType.Same;
    public static float raceLegth = 180;


    public static string mapPath = "Autumn";
}
