/*
 * Coroutines that wait delay seconds and then call a delegate with zero, one or two arguments. The
 * arguments are captured when Do is called. Do only builds the IEnumerator; it runs once passed to
 * StartCoroutine. WaitForSeconds counts scaled time.
 */
using UnityEngine;
using System.Collections;

namespace velrera
{
    ///<summary>
    ///指定秒数後に関数を実行するクラス
    ///</summary>
    public class Delay : MonoBehaviour
    {
        public delegate void Func();
        static public IEnumerator Do(Func func, float delay)
        {
            yield return new WaitForSeconds(delay);
            func();
        }
        public delegate void Func<T>(T paramT);
        static public IEnumerator Do<T>(Func<T> func, T paramT, float delay)
        {
            yield return new WaitForSeconds(delay);
            func(paramT);
        }
        public delegate void Func<T, U>(T paramT, U paramU);
        static public IEnumerator Do<T, U>(Func<T, U> func, T paramT, U paramU, float delay)
        {
            yield return new WaitForSeconds(delay);
            func(paramT, paramU);
        }
    }
}
