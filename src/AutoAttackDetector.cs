using UnityEngine;

/// <summary>
/// Marks the own fish whose first skill slot holds a skill (Charactor2D_My adds it once); the game
/// reads nothing else from it.
/// </summary>
public class AutoAttackDetector : MonoBehaviour
{
}
