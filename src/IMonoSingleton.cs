/*
 * Lazy lookup for a scene singleton. The first access to instance searches the scene for a T and
 * caches it. If none is found it logs and returns null, and the next access searches again.
 */
using UnityEngine;

/// <summary>
/// シングルトンだぉ
/// </summary>
public class IMonoSingleton<T> : MonoBehaviour
    where T : IMonoSingleton<T>
{
    private static T mInstance;
    public static T instance
    {
        get
        {
            // 見つかっていたらそれを返す
            if (mInstance != null){return mInstance;}

            // Tの検索
            T obj = FindObjectOfType(typeof(T)) as T;

            // 見つからなかった場合はログを出す
            if (obj == null)
            {
                Debug.Log(typeof(T).ToString() + "is nothing");
            }
            else
            {
                mInstance = obj;
            }

            return mInstance;
        }
    }
}
