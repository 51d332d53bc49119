using UnityEngine;

[System.Serializable]
public class BulletChance
{
    public BulletType type;
    public GameObject prefab;
    public GameObject model;
    public Color color;

    /// <summary>
    /// Weight between 1 and 100.
    /// </summary>
    [Range(1, 100)]
    public int chance = 50; // Example: a 50% chance for each bullet type
}
