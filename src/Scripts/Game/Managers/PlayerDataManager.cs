/*
 * Each setter and Delete calls PlayerPrefs.Save at once, so every change is written immediately;
 * the getters read without saving.
 */
using UnityEngine;

//玩家数据，保存在PlayerPrefs里，对象以json保存
public class PlayerDataManager
{
    public int GetInt(string key)
    {
        // A missing key reads as 0, the same as a stored 0.
        return PlayerPrefs.GetInt(key, 0);
    }

    public void SaveInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public void Delete(string key)
    {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }

    public T GetObject<T>(string key) where T : class
    {
        // A missing key gives null, not a default object.
        return PlayerPrefs.HasKey(key) ? JsonUtility.FromJson<T>(PlayerPrefs.GetString(key)) : null;
    }

    public void SaveObject(string key, object value)
    {
        PlayerPrefs.SetString(key, JsonUtility.ToJson(value));
        PlayerPrefs.Save();
    }
}
