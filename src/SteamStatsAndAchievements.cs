/*
 * Declares an empty MonoBehaviour that has no fields or methods.
 */
using UnityEngine;

internal class SteamStatsAndAchievements : MonoBehaviour
{
}
