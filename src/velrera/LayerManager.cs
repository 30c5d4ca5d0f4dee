using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace velrera
{
    public class LayerManager : MonoBehaviour
    {
        [System.Serializable]
        public class LayerCollision
        {
            /// <summary>
            /// Row i holds the flags for layer i in reverse column order: the flag for layer j is
            /// at LayerNames.Length - j - 1 (with 8 names, j 0 is at 7). Each flag is passed as the
            /// ignore argument, so true stops the pair from colliding.
            /// </summary>
            public bool[] targetLayer;
        }
        [HideInInspector]
        public Dictionary<string, int> Layer;
        [HideInInspector]
        public LayerCollision[] layerCollision;
        /// <summary>
        /// Matches the eight entries of the default LayerNames.
        /// </summary>
        private const int DefaultLayerLength = 8;
        [HideInInspector]
        public int LayerLength = DefaultLayerLength;
        [HideInInspector]
        public string[] LayerNames = new string[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        [SerializeField]
        private bool isUsePhysics = true;
        [SerializeField]
        private bool isUsePhysics2D = true;
        [HideInInspector]
        public bool LayerNameFoldOut = false;
        [HideInInspector]
        public int SelectIndex = 0;
        [HideInInspector]
        public bool LayerCollisionFoldOut = false;
        [HideInInspector]
        public bool IsCollisionInitialized = false;

        private static LayerManager instance;  //自クラスのインスタンス
        /// <summary>
        /// Searches the scene with FindObjectOfType on first use and caches the result. If none
        /// exists it logs an error and returns null, and it searches again on the next access.
        /// </summary>
        public static LayerManager I
        {
            get
            {
                if (instance == null)
                {
                    instance = (LayerManager)FindObjectOfType(typeof(LayerManager));
                    if (instance == null)
                    {
                        Debug.LogError("LayerManager.cs I : LayerManager doesn't exist in Scene:" + Application.loadedLevelName + ".");
                    }

                }
                return instance;
            }
        }

        void Awake()
        {
            if (this != I)
            {
                Debug.Log("LayerManager.cs Awake() : LayerManager is already instantiated.");
                Destroy(this);
            }
            else
            {
                DontDestroyOnLoad(gameObject);
                setLayerDictionary();
                // The dictionary must be built first, because setLayerCollision turns names into
                // indices through getLayerIndex.
                setLayerCollision();
            }
        }

        private void setLayerDictionary()
        {
            Layer = new Dictionary<string, int>();
            try
            {
                for (int i = 0; i < LayerNames.Length; i++)
                {
                    // Unity has layers 0 to 31. An index past 31 throws; the throw is caught below
                    // and ends the loop, keeping the entries already added.
                    if (i > 31) { throw new System.IndexOutOfRangeException(); }
                    if (LayerNames[i] == string.Empty) { continue; }
                    // A duplicate name makes Add throw ArgumentException, which is logged and
                    // stops adding the remaining names.
                    Layer.Add(LayerNames[i], i);
                }
            }
            catch (System.ArgumentException e)
            {
                Debug.LogError(e.Message);
            }
            catch (System.IndexOutOfRangeException e)
            {
                Debug.LogError(e.Message);
            }
        }

        private void setLayerCollision()
        {
            for (int i = 0; i < LayerNames.Length; i++)
            {
                if (LayerNames[i] == string.Empty) { continue; }
                // Starting j at i visits each unordered pair once, including a layer with itself.
                // layerCollision needs a row for every name, each as long as LayerNames.
                for (int j = i; j < LayerNames.Length; j++)
                {
                    if (LayerNames[j] == string.Empty) { continue; }
                    if (isUsePhysics)
                    {
                        Physics.IgnoreLayerCollision(
                            getLayerIndex(LayerNames[i]),
                            getLayerIndex(LayerNames[j]),
                            layerCollision[i].targetLayer[LayerNames.Length - j - 1]);
                    }
                    if (isUsePhysics2D)
                    {
                        Physics2D.IgnoreLayerCollision(
                            getLayerIndex(LayerNames[i]),
                            getLayerIndex(LayerNames[j]),
                            layerCollision[i].targetLayer[LayerNames.Length - j - 1]);
                    }
                }
            }
        }

        /// <summary>
        /// 指定したレイヤー名のインデックスを返す
        /// </summary>
        /// <returns>指定レイヤーのインデックス</returns>
        /// <param name="layerName">レイヤー名</param>
        public int getLayerIndex(string layerName)
        {
            // Logs and returns -1 for names not in the dictionary, including empty or skipped
            // slots.
            if (Layer.ContainsKey(layerName))
            {
                return Layer[layerName];
            }
            else
            {
                Debug.LogError("LayerManager.cs getLayerIndex() : Not found " + layerName + " in layers.");
                return -1;
            }
        }

        /// <summary>
        /// 指定したレイヤーインデックスのレイヤー名を返す
        /// </summary>
        /// <returns>指定レイヤー名</returns>
        /// <param name="index">レイヤーインデックス</param>
        public string getLayerName(int index)
        {
            if (Layer.ContainsValue(index))
            {
                // Names are unique keys and each maps to its own array position, so at most one
                // entry matches the index.
                return Layer.FirstOrDefault(x => x.Value == index).Key;
            }
            else
            {
                Debug.LogError("LayerManager.cs getLayerName() : Layer dictionary does not contain value " + index + ".");
                return null;
            }
        }

        /// <summary>
        /// 指定したレイヤーのレイヤーマスク名を返す
        /// </summary>
        /// <returns>指定レイヤーのレイヤーマスク</returns>
        /// <param name="layerName">レイヤー名</param>
        public string getLayerMaskName(string layerName)
        {
            return getLayerMaskName(getLayerIndex(layerName));
        }

        /// <summary>
        /// 指定したレイヤーインデックスのレイヤーマスク名を返す
        /// </summary>
        /// <returns>指定レイヤーのレイヤーマスク</returns>
        /// <param name="index">レイヤーインデックス</param>
        public string getLayerMaskName(int index)
        {
            // LayerToName reads the project's layer settings rather than LayerNames, and returns
            // an empty string for unnamed layers, turned into null here.
            string name = LayerMask.LayerToName(index);
            if (name == string.Empty)
            {
                return null;
            }
            return name;
        }
    }
}
