/*
 * Serializable level layout kept in PlayerPrefs: an end position plus diamond positions. Each
 * vector is stored as two floats under name_X and name_Y keys, and a count key marks that a level
 * was saved.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelData {
  public Vector2 EndPosition;
  public List<Vector2> DiamondPositions;

  public static void LoadVector(string name, out Vector2 vector) {
    vector = new Vector2 {x = PlayerPrefs.GetFloat(name + "_X", 0f),
                          y = PlayerPrefs.GetFloat(name + "_Y", 0f)};
  }

  public static void SaveVector(string name, Vector2 vector) {
    PlayerPrefs.SetFloat(name + "_X", vector.x);
    PlayerPrefs.SetFloat(name + "_Y", vector.y);
  }

  public static LevelData LoadLevel() {
    // A missing count (-1) means no level was saved, so LoadLevel returns null and the caller
    // generates a new one.
    int diamondCount = PlayerPrefs.GetInt("LEVEL_DIAMOND_COUNT", -1);
    if (diamondCount == -1) return null;

    LevelData data = new LevelData();

    LoadVector("LEVEL_END", out data.EndPosition);

    data.DiamondPositions = new List<Vector2>();

    Vector2 v;
    for (int i = 0; i < diamondCount; i++) {
      LoadVector("LEVEL_DIAMOND_" + i, out v);
      data.DiamondPositions.Add(v);
    }

    return data;
  }

  public static void SaveLevel(LevelData data) {
    if (data == null || data.DiamondPositions == null) return;
    // Keys left over from an earlier, longer list stay in storage, but LoadLevel reads back only
    // Count entries.
    PlayerPrefs.SetInt("LEVEL_DIAMOND_COUNT", data.DiamondPositions.Count);
    SaveVector("LEVEL_END", data.EndPosition);
    for (int i = 0; i < data.DiamondPositions.Count; i++) {
      SaveVector("LEVEL_DIAMOND_" + i, data.DiamondPositions[i]);
    }
  }
}
