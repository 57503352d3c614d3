/*
 * Stores Inspector-hidden optimizer settings (two flags, a combine target and a folder string) and
 * has no behaviour of its own.
 */
using UnityEngine;

public class SuperLevelOptimizer : MonoBehaviour
{
    [HideInInspector]
    public bool GroupingWithoutCombine;
    [HideInInspector] public bool SuperOptimization;
    [HideInInspector] public CombineState combineState;

    [HideInInspector]
    public enum CombineState
    {
        CombineToScene,
        CombineToPrefab,
    }

    /// <summary>
    /// Defaults to the Assets folder root.
    /// </summary>
    [HideInInspector]
    public string folderPatch = "Assets/";
}
