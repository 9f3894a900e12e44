/*
 * Loads a prefab asset from a Resources path, logging a warning and returning null when none
 * exists there.
 */
using UnityEngine;

public static class TalvenorUtils
{
    public static GameObject ToPrefab(string p_path)
    {
        GameObject l_prefab = Resources.Load<GameObject>(p_path);
        if (l_prefab == null)
        {
            Debug.LogWarningFormat("TalvenorUtils.ToPrefab: no prefab at {0}", p_path);
        }
        return l_prefab;
    }
}
