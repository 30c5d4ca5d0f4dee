using UnityEngine;


namespace velrera
{
    /// <summary>
    /// BGMを管理するスクリプト
    /// </summary>
    public class BGMManager : c03cmn.BGMController
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
