/*
 * Holds rank, avatar, name and score UI references; it has no logic of its own.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour 
{
    public TextMeshProUGUI Rank;
    public Image Avatar;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Score;
}
