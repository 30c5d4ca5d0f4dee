using UnityEngine;

namespace velrera
{
    /// <summary>
    /// ＳＥを管理するスクリプト
    /// SEManagerってシーン跨いでも消えないから要注意
    /// だって３つのシーンのＳＥ全部入りなんだもん
    /// いちいち消して置いて忘れたらバグるし
    /// シーン跨いでも消えないし・・・
    /// </summary>
    public class SEManager : c03cmn.SEController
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
