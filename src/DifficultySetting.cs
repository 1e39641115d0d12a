/*
 * Keeps difficulty values in two forms: an editor ScriptableObject asset and a plain serializable
 * class that sits inside GameConfigData's JSON. Load copies every field from the data form onto
 * the asset, and ToData builds a fresh data object from the asset. A field added to one form must
 * be added to the other and to both methods.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DifficultySettingData {
    public string description;
    public int gameLength = 5;
    public int shrinkingCurve;
    public int startIngredients = 5;
    public float processorSpeedMultiplier = 1.0f;
    public float shrinkSpeed = 1.0f;
    public float startHeight = 180f;
    public float endHeight = 12f;
}

[CreateAssetMenu(menuName = "Difficulty Setting")]
public class DifficultySetting : ScriptableObject {
    public string description;
	public int gameLength = 5;
	public int startIngredients = 5;
	public int shrinkingCurve;
	public float processorSpeedMultiplier = 1.0f;
	public float startHeight = 180f;
	public float endHeight = 12f;
    public float shrinkSpeed = 1.0f;

    /// <summary>
    /// Overwrites the asset's fields in place, so every reference to this instance sees the new
    /// values.
    /// </summary>
    public void Load(DifficultySettingData data) {
        description = data.description;
        gameLength = data.gameLength;
        startIngredients = data.startIngredients;
        processorSpeedMultiplier = data.processorSpeedMultiplier;
        shrinkSpeed = data.shrinkSpeed;
        startHeight = data.startHeight;
        endHeight = data.endHeight;
        shrinkingCurve = data.shrinkingCurve;
    }

    /// <summary>
    /// Returns a new object on each call, so edits to it reach the asset only through Load.
    /// </summary>
    public DifficultySettingData ToData() {
        DifficultySettingData data = new DifficultySettingData() {
            description = description,
            gameLength = gameLength,
            startIngredients = startIngredients,
            processorSpeedMultiplier = processorSpeedMultiplier,
            shrinkSpeed = shrinkSpeed,
            startHeight = startHeight,
            endHeight = endHeight,
            shrinkingCurve = shrinkingCurve
        };
        return data;
    }
}
