/*
 * Builds paths for the config, statistics and database files under Unity's persistent data folder.
 * It reads and writes the config there as JSON with JsonUtility. GetConfig returns null when the
 * file is missing or cannot be read, so callers must supply their own defaults in that case.
 */
using System.IO;
using UnityEngine;

public class DataManager {
    private const string CONFIG_FILENAME = "config.json";
    private const string DATABASE_FILENAME = "data.db";
    private const string STATISTICS_FILENAME = "statistics.json";

    public static string GetDataPath() {
        return Application.persistentDataPath;
    }

    public static string GetConfigPath() {
        return Path.Combine(GetDataPath(), CONFIG_FILENAME);
    }

    public static string GetStatisticsPath() {
        return Path.Combine(GetDataPath(), STATISTICS_FILENAME);
    }

    public static string GetDatabsePath() {
        return Path.Combine(GetDataPath(), DATABASE_FILENAME);
    }

    public static GameConfigData GetConfig() {
        GameConfigData data = null;
        string path = GetConfigPath();
        if (File.Exists(path)) {
            try {
                // A read or parse failure is logged and yields null instead of throwing.
                using (StreamReader reader = new StreamReader(path)) {
                    data = JsonUtility.FromJson<GameConfigData>(reader.ReadToEnd());
                }
            } catch (System.Exception ex) {
                Debug.LogError("The file could not be read:");
                Debug.LogError(ex.Message);
                return data;
            }
        }

        return data;
    }

    public static void SaveConfig(GameConfigData data) {
        string json = JsonUtility.ToJson(data);
        string dataPath = GetDataPath();

        // The folder is created first because WriteAllText does not create missing directories; an
        // existing config file is overwritten.
        if (!Directory.Exists(dataPath)) {
            Directory.CreateDirectory(dataPath);
        }

        File.WriteAllText(GetConfigPath(), json);
    }
}
