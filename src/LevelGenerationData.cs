/*
 * Asset, created from the Create menu, pairing a room set text with dungeon generator settings.
 */
using UnityEngine;
using OMM.RDG;

[CreateAssetMenu(fileName = "Level Generation Data", menuName = "Level Generation Data", order = 0)]
public class LevelGenerationData : ScriptableObject
{
    public TextAsset roomSet;
    public RandomDungeonGenerationData generatorData;
}
