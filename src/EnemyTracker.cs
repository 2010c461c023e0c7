/*
 * Rebuilds the list of every active Enemy each frame, keeping one list instance for readers.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyTracker : MonoBehaviour
{
    public readonly List<Enemy> allEnemies = new List<Enemy>();

    private void Update()
    {
        allEnemies.Clear();
        allEnemies.AddRange(FindObjectsOfType<Enemy>());
    }
}
