/*
 * Component holding six public string arrays, each named for a race mode.
 */
using UnityEngine;

public class LoadingQuotes : MonoBehaviour
{
    public string[] jam;
    public string[] collector;
    public string[] trackRace;
    public string[] ABRace;
    public string[] KnockOut;
    public string[] Freeride;
}
